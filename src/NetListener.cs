/*
 * Callback contract for a finished network result or an error, each tagged with an integer type.
 */
using UnityEngine;
using TORLATIA.Net.JsonBase;

public interface NetListener  {
	void NetComp(int type, Json j);
	void OnNetError(int type);
}
