/*
 * Keeps a fixed-capacity pool of clones of one prefab, each tagged with an XObject component and
 * parented under a named group below one shared root object. Clones are created up front, or
 * partly up front and later one at a time with AddObject, up to the capacity. ActivateObj hands
 * out the next inactive clone in round-robin order, while Deactivate and DeactivateAll return
 * clones by disabling them; being inactive is the only marker of a free clone. Dispose destroys
 * every clone and the group.
 */
using UnityEngine;
using System.Collections;

namespace TORLATIA.Lang{


/// <summary>
/// 従来のObjectsPoolでは，指定した上限値まで作られたオブジェクトは削除されなかった．
/// XObjectPoolでは削除する．
/// タマを撃つ時などに使う．ほとんどアクティブになっているようなオブジェクトにはあまりあっていない．
/// パーティクルなどにはあいそう．
/// </summary>
public class XObjectPool : System.IDisposable,System.Collections.IEnumerable {

	/// <summary>
	/// Root shared by all pools, created on first construction; every group is parented under it.
	/// </summary>
	static GameObject xObjectPool = null;
	/// <summary>
	/// Returned by ActivateObj when no clone is free; it is created once and shared by all pools.
	/// </summary>
	static GameObject emptyObject = null;
	public const string STR_UNDERBAR = "_" ;
	private XObjectPool(){

	}

	/// <summary>
	/// Slots 0 to createCnt-1 hold clones; later slots stay null until AddObject fills them.
	/// </summary>
	XObject[] xObjList;
	/// <summary>
	/// Index of the last clone handed out; the search in ActivateObj starts one past it.
	/// </summary>
	int count;
	int maxCnt;//objList 配列の最大個数
	int createCnt;//生成された XObject　の数
	public GameObject group;
	GameObject originalObject;
	/// <summary>
	/// Creates all max clones at once, each named after the group, then an underscore, then its
	/// index. For example, with max 3 the names run from name_0 to name_2.
	/// </summary>
	public XObjectPool(GameObject original, int max, string name){
		if (xObjectPool == null) {
			xObjectPool = new GameObject ();
			xObjectPool.name = "XObjectPool";
		}
		group = new GameObject ();
		group.transform.SetParent (xObjectPool.transform);
		group.name = name;
		originalObject = original;
		count = 0;
		maxCnt = max;
		createCnt = max;
		xObjList = new XObject[maxCnt];
		for (int i = 0; i < createCnt; i++) {
			GameObject obj = GameObject.Instantiate (original);
			obj.name = group.name + STR_UNDERBAR + i;
			xObjList [i] = obj.AddComponent<XObject>();
			xObjList [i].Init (group.transform);
		}
	}
	/// <summary>
	/// Creates only createAt clones now and leaves the remaining slots for AddObject; createAt must
	/// not exceed max, because the array holds max slots.
	/// </summary>
	public XObjectPool(GameObject original, int max, int createAt, string name){
		if (xObjectPool == null) {
			xObjectPool = new GameObject ();
			xObjectPool.name = "XObjectPool";
		}
		group = new GameObject ();
		group.transform.SetParent (xObjectPool.transform);
		group.name = name;
		originalObject = original;
		count = 0;
		maxCnt = max;
		createCnt = createAt;
		xObjList = new XObject[maxCnt];
		for (int i = 0; i < createCnt; i++) {
			GameObject obj = GameObject.Instantiate(original);
			obj.name =  group.name + STR_UNDERBAR + i;
			xObjList [i] = obj.AddComponent<XObject>();
			xObjList [i].Init (group.transform);
		}
	}

	/// <summary>
	/// Fills the next empty slot with one new disabled clone, and does nothing once createCnt
	/// reaches maxCnt.
	/// </summary>
	public void AddObject(){
		if (createCnt < maxCnt) {
			GameObject obj = GameObject.Instantiate(originalObject);
			obj.name =  group.name + STR_UNDERBAR + createCnt;
			xObjList [createCnt] = obj.AddComponent<XObject>();
			xObjList [createCnt].Init (group.transform);
			createCnt++;
		}
	}

	/// <summary>
	/// プールを作るときにもとにしたオブジェクトを返す．
	/// </summary>
	public GameObject GetOriginalObject(){
		return originalObject;
	}
	/// <summary>
	/// Checks at most createCnt slots, starting one after count and wrapping around; for example,
	/// with 3 clones and count 0 it checks 1, 2, then 0. If none is inactive, found stays null and
	/// EnableObject throws. The catch then logs the pool state and returns the shared empty
	/// GameObject.
	/// </summary>
	public GameObject ActivateObj() {
		XObject found = null;
		for (int i = 0; i < createCnt; i++) {
			count = (count + 1) % createCnt;
			if (xObjList [count].IsStandBy ()) {
				found = xObjList [count];
				break;
			}
		}
		try{
			found.EnableObject();
		}catch(System.Exception e){
			Debug.Log (e);
			Debug.Log (group.name + " / (" + count + "/" + createCnt + " / " + maxCnt+")");
			if (found != null)
				Debug.Log (found.gameObject.name);
			if (emptyObject == null) {
				emptyObject = new GameObject ();
			}
			return emptyObject;
		}
		return found.gameObject; //override后にthisでなくすと異常終了する場合があるのでgameObjectを直接返す．
	}
	/// <summary>
	/// Finds target by linear search over the created clones and disables the first match; null and
	/// objects outside this pool are ignored.
	/// </summary>
	public void Deactivate(GameObject target) {
		if (target == null)
			return;
		for (int i = 0; i < createCnt; i++) {
			XObject tmp = xObjList [i];
			if (tmp != null && tmp.gameObject == target) {
				tmp.DisableObject ();
				return;
			}
		}
	}
	public void DeactivateAll(){
		for (int i = 0; i < createCnt; i++) {
			XObject tmp = xObjList [i];
			if (tmp != null) {
				tmp.DisableObject ();
			}
		}
		// Resetting count makes the next search start at index 1.
		count = 0;
	}

	/// <summary>
	/// Walks all maxCnt slots, since unfilled ones are null, and then destroys the group; after
	/// this xObjList is null, so the pool must not be used again.
	/// </summary>
	public void Dispose() {
		for (int i = 0; i < maxCnt; i++) {
			XObject tmp = xObjList [i];
			if (tmp != null) {
				GameObject.Destroy (tmp.gameObject);
			}
		}
		GameObject.Destroy (group);
		xObjList = null;
	}

	/// <summary>
	/// Yields lazily and only the clones that are active when reached, so changes made during
	/// iteration affect what later steps return.
	/// </summary>
	public System.Collections.IEnumerator GetEnumerator() {
		for (int i = 0; i < createCnt; i++) {
			XObject tmp = xObjList[i];
			if (tmp.gameObject.activeSelf) {
				yield return tmp.gameObject;
			}
		}
	}
}
}
