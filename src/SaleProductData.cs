/*
 * Holds one sale product's code, amount, pay code and price, filled by SetProductInfo.
 * UserData.SetSaleProduct builds one for each MATCH_, CONTINUE_ or CHAPTER_ entry.
 */
using UnityEngine;

public class SaleProductData<Template> where Template : MonoBehaviour
{
    private string code;
    private int amount;
    private string payCode;
    private int price;

    public void SetProductInfo(string c, int a, string pc, int p)
    {
        code = c;
        amount = a;
        payCode = pc;
        price = p;
    }

    public string GetCode()
    {
        return code;
    }

    public int GetAmount()
    {
        return amount;
    }

    public string GetPayCode()
    {
        return payCode;
    }

    public int GetPrice()
    {
        return price;
    }
}
