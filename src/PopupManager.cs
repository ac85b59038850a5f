/*
 * Keeps a stack of open popups, each with a darkening cover drawn from a pool of five. Each Open
 * method loads its popup prefab from Resources and configures it with the type and listener.
 * OpenPopup then places a cover and the popup under this object, calls Init and pushes the popup.
 * ClosePopup pops the newest popup and returns its cover. Popups and covers share the index
 * curPopupNo, so SetPopupManager must run before any popup opens.
 */
using UnityEngine;
using TORLATIA.Lang;
using TORLATIA.Net.JsonBase;

public class PopupManager : Context
{
    private XObjectPool coverPool;  // 백그라운드 스크린 풀
    private GameObject[] covers;    // X번째 백그라운드 스크린

    /// <summary>
    /// Indexed in step with covers; only the first five slots are reached because OpenPopup keeps
    /// the count within the cover array.
    /// </summary>
    private DefaultPopup[] popupOrder = new DefaultPopup[9];    // X번째 팝업

    /// <summary>
    /// The number of open popups, which is also the slot the next popup takes.
    /// </summary>
    private int curPopupNo = 0;     // 현재 팝업 번호


    public void SetPopupManager()
    {
        int poolSize = 5;

        coverPool = new XObjectPool(Tool.LoadPrefabs("Cover"), poolSize, "Cover");
        covers = new GameObject[poolSize];
    }

    #region 팝업 열기

    // ┌─────────────────┐
    // |     팝업 열기    |
    // └─────────────────┘
    public void OpenButtonPopup(int popupType, PopupListener listener)
    {
        GameObject obj = Resources.Load("ButtonPopup", typeof(GameObject)) as GameObject;
        GameObject doneObj = Instantiate(obj, obj.transform.position, obj.transform.rotation) as GameObject;
        doneObj.GetComponent<ButtonPopup>().SetButtonPopup(popupType, listener);
        OpenPopup("BUTTON_" + popupType, doneObj, true);
    }

    public void OpenButtonPopup(int popupType, PopupListener listener, System.Action OnBack)
    {
        GameObject obj = Resources.Load("ButtonPopup", typeof(GameObject)) as GameObject;
        GameObject doneObj = Instantiate(obj, obj.transform.position, obj.transform.rotation) as GameObject;
        doneObj.GetComponent<ButtonPopup>().SetButtonPopup(popupType, listener);
        // This is set before OpenPopup calls Init, so ButtonPopup.Setting keeps this back handler.
        doneObj.GetComponent<ButtonPopup>().SetOnBack(OnBack);
        OpenPopup("BUTTON_" + popupType, doneObj, true);
    }

    public void OpenMessagePopup(int popupType, PopupListener listener)
    {
        GameObject obj = Resources.Load("MessagePopup", typeof(GameObject)) as GameObject;
        GameObject doneObj = Instantiate(obj, obj.transform.position, obj.transform.rotation) as GameObject;
        doneObj.GetComponent<MessagePopup>().SetMessagePopup(popupType, listener);
        OpenPopup("MESSAGE_" + popupType, doneObj, true);
    }

    public void OpenLanguagePopup(PopupListener listener)
    {
        GameObject obj = Resources.Load("LanguagePopup", typeof(GameObject)) as GameObject;
        GameObject doneObj = Instantiate(obj, obj.transform.position, obj.transform.rotation) as GameObject;
        doneObj.GetComponent<LanguagePopup>().SetLanguagePopup(listener);
        OpenPopup("LANGUAGE", doneObj, true);
    }

    private void OpenPopup(string name, GameObject obj, bool isCover)
    {
        // With five popups open the newest is closed first: curPopupNo 5 becomes 4, and the new
        // popup takes slot 4.
        if (curPopupNo > covers.Length - 1)
            ClosePopup();

        Cover(isCover);

        obj.name = name;

        obj.transform.SetParent(this.gameObject.transform);
        obj.transform.localScale = new Vector3(1, 1, 1);

        DefaultPopup popup = obj.GetComponent<DefaultPopup>();
        // Init runs after parenting, so the popup opens already placed under this object.
        popup.Init();

        Singleton<SoundManager>.Instance.PlayEffectSound("UI_Popup");

        popupOrder[curPopupNo] = popup;
        curPopupNo++;
    }
    // 팝업 열기 End

    // 백그라운드 스크린 (Full과 Half 두가지 타입)
    private void Cover(bool isCover)
    {
        // The cover is stored at the current count, the same slot the popup takes below.
        covers[curPopupNo] = coverPool.ActivateObj();
        covers[curPopupNo].transform.SetParent(this.gameObject.transform);

        // Every shown caller passes true; false would put the cover 1280 units higher.
        if (isCover)
            covers[curPopupNo].transform.localPosition = new Vector3(0f, 0f, 0f);
        else
            covers[curPopupNo].transform.localPosition = new Vector3(0f, 1280f, 0f);

        covers[curPopupNo].transform.localScale = new Vector3(1f, 1f, 1f);
        // The first cover is darker (alpha 0.784) than covers stacked over it (0.667).
        covers[curPopupNo].GetComponent<UnityEngine.UI.Image>().color = new Vector4(0, 0, 0, curPopupNo == 0 ? 0.784f : 0.667f);
    }

    // ┌─────────────────┐
    // |     팝업 닫기    |
    // └─────────────────┘
    public void ClosePopup()
    {
        // At least one popup must be open. The newest one is destroyed, and its cover is returned
        // after the count drops.
        if (popupOrder[curPopupNo - 1] != null)
            Destroy(popupOrder[curPopupNo - 1].gameObject);
        Debug.Log("ClosePopup " + popupOrder[curPopupNo - 1] + ", curPopupNo : " + curPopupNo);
        Singleton<SoundManager>.Instance.PlayEffectSound("UI_Popup");

        curPopupNo--;
        coverPool.Deactivate(covers[curPopupNo]);
    }

    public void ClosePopup(int count)
    {
        for (int i = 0; i < count; i++)
            ClosePopup();
    }

    public void CloseAllPopup()
    {
        while (curPopupNo > 0)
            ClosePopup();
    }
    // 팝업 닫기 End
    #endregion
}
