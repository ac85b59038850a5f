/*
 * Holds the signed-in player's session state: login flags, chapter counts, item counts and the
 * shop's product tables. The Set methods cast the passed Json to JsonArray and each element to
 * JsonObject. The product Set methods rebuild their tables on every call. The table getters return
 * null before the first matching Set call.
 */
using System.Collections;
using UnityEngine;

using TORLATIA.Net;
using TORLATIA.Net.JsonBase;

public class UserData : Singleton<UserData>
{
    private NetManager netMgr;
    private bool loginComp;
    private bool loginSwitchComp;

    private int totalChapterCnt;
    private int myChapterCnt;

    private int matchCount;
    private int continueCount;
    private int capsuleCount;
    private int matchReckey;

    private Hashtable cashProductTable;
    private Hashtable saleMatchProductTable;
    private Hashtable saleContinueProductTable;
    private Hashtable saleChapterTable;

    private GameRoleData<Template> gameRoleData;

    public void CompLogin()
    {
        loginComp = true;
    }

    public bool IsLoginComp()
    {
        return loginComp;
    }

    public void CompLoginout()
    {
        loginComp = false;
    }

    public void CompLoginSwitch()
    {
        loginSwitchComp = true;
    }

    public bool IsLoginSwitchComp()
    {
        return loginSwitchComp;
    }

    /// <summary>
    /// Resets the switch flag to false; CompLoginSwitch sets it back to true.
    /// </summary>
    public void SetLoginSwitch()
    {
        loginSwitchComp = false;
    }

    public void SetTotalChapter(int cnt)
    {
        totalChapterCnt = cnt;
    }

    /// <summary>
    /// Keeps only the number of entries, not their content.
    /// </summary>
    public void SetMyChapter(JsonArray arr)
    {
        myChapterCnt = arr.Size();
    }

    public int GetTotalChapterCnt()
    {
        return totalChapterCnt;
    }

    public int GetMyChapterCnt()
    {
        return myChapterCnt;
    }

    public void SetMyItem(Json j)
    {
        JsonArray jsonArray = (JsonArray)j;

        for (int i = 0; i < jsonArray.Size(); i++)
        {
            JsonObject jsonObject = (JsonObject)jsonArray.Get(i);

            // Codes other than MATCH, CONTINUE and CAPSULE are ignored. If a code appears twice,
            // the later entry wins, and counts missing from the array keep their previous values.
            switch (jsonObject.GetString("code"))
            {
                case "MATCH":
                    matchCount = jsonObject.GetInt("amount");
                    matchReckey = jsonObject.GetInt("recKey");
                    break;
                case "CONTINUE":
                    continueCount = jsonObject.GetInt("amount");
                    break;
                case "CAPSULE":
                    capsuleCount = jsonObject.GetInt("amount");
                    break;
            }
        }
    }

    public int GetMatchCount()
    {
        return matchCount;
    }

    public int GetMatchReckey()
    {
        return matchReckey;
    }

    /// <summary>
    /// Adds the given amount, which may be negative; SetMatchCount overwrites the count instead.
    /// </summary>
    public void AddMatchCount(int match)
    {
        matchCount += match;
    }

    public void SetMatchCount(int count)
    {
        matchCount = count;
    }

    public int GetContinueCount()
    {
        return continueCount;
    }

    /// <summary>
    /// Decrements with no lower bound, so a count of 0 becomes -1.
    /// </summary>
    public void UseContinue()
    {
        continueCount--;
    }

    public int GetCapsuleCount()
    {
        return capsuleCount;
    }

    public void SetCashProduct(Json j)
    {
        // Builds a new table on every call, holding only CAPSULE entries keyed by int 0, 1, 2 in
        // array order. For example, [CAPSULE, other, CAPSULE] yields keys 0 and 1, and lookups
        // must use int keys.
        cashProductTable = new Hashtable();

        int count = 0;

        JsonArray jsonArray = (JsonArray)j;

        for (int i = 0; i < jsonArray.Size(); i++)
        {
            JsonObject jsonObject = (JsonObject)jsonArray.Get(i);

            CashProductData<Template> data = new CashProductData<Template>();

            string name = jsonObject.GetString("name");
            string prodCode = jsonObject.GetString("prodCode");
            // chargeAmount becomes the product's amount, and the JSON amount field becomes its
            // price.
            int amount = jsonObject.GetInt("chargeAmount");
            int price = jsonObject.GetInt("amount");

            data.SetCashInfo(name, prodCode, amount, price);

            string code = jsonObject.GetString("code");

            if (code == "CAPSULE")
            {
                cashProductTable[count] = data;
                count++;
            }
        }
    }

    public void SetGameRoleInfo(GameRoleData<Template> data)
    {
        gameRoleData = data;
    }

    public GameRoleData<Template> GetGameRoleInfo()
    {
        return gameRoleData;
    }

    public Hashtable GetCashProductTable()
    {
        return cashProductTable;
    }

    public void SetSaleProduct(Json j)
    {
        saleMatchProductTable = new Hashtable();
        saleContinueProductTable = new Hashtable();
        saleChapterTable = new Hashtable();

        int mCount = 0;
        int cCount = 0;

        JsonArray jsonArray = (JsonArray)j;

        for (int i = 0; i < jsonArray.Size(); i++)
        {
            JsonObject jsonObject = (JsonObject)jsonArray.Get(i);

            SaleProductData<Template> data = new SaleProductData<Template>();

            string code = jsonObject.GetString("code");
            int amount = jsonObject.GetInt("amount");
            string payCode = jsonObject.GetString("payCode");
            // payAmount is stored as the price.
            int price = jsonObject.GetInt("payAmount");

            // MATCH_ and CONTINUE_ entries get separate int keys counted from 0 in array order.
            // CHAPTER_ entries are keyed by their full code, so a repeated code replaces the
            // earlier entry. All other codes are dropped.
            if (code.StartsWith("MATCH_"))
            {
                data.SetProductInfo(code, amount, payCode, price);
                saleMatchProductTable[mCount] = data;
                mCount++;
            }
            else if (code.StartsWith("CONTINUE_"))
            {
                data.SetProductInfo(code, amount, payCode, price);
                saleContinueProductTable[cCount] = data;
                cCount++;
            }
            else if (code.StartsWith("CHAPTER_"))
            {
                data.SetProductInfo(code, amount, payCode, price);
                saleChapterTable[code] = data;
            }
        }
    }

    public Hashtable GetSaleMatchProductTable()
    {
        return saleMatchProductTable;
    }

    public Hashtable GetSaleContinueProductTable()
    {
        return saleContinueProductTable;
    }

    public Hashtable GetSaleChapterTable()
    {
        return saleChapterTable;
    }
}
