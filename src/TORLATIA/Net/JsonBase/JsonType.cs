/*
 * The three kinds a Json node reports through its Type property.
 */
namespace TORLATIA.Net.JsonBase {
    public enum JsonType {
        OBJECT,
        ARRAY,
        VALUE
    }
}
