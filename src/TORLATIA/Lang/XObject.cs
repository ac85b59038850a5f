/*
 * Component placed on each pooled clone; an inactive GameObject counts as free, and disabling it
 * moves it back under its pool group and resets its scale.
 */
using UnityEngine;

namespace TORLATIA.Lang{
public class XObject :MonoBehaviour{
	public Transform parent;

	public void Init(Transform p){
		parent = p;
		DisableObject ();
	}
	public bool IsStandBy(){
		return !gameObject.activeSelf;
	}
	public void DisableObject(){
		gameObject.SetActive (false);
		transform.SetParent (parent);
		transform.localScale = new Vector3 (1, 1, 1);
	}
	public void EnableObject(){
		gameObject.SetActive (true);
	}

}
}
