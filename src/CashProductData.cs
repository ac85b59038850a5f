/*
 * Holds one cash product's name, product code, amount and price. SetCashInfo sets them together
 * and one getter per field reads them back; each is null or zero until set.
 */
using UnityEngine;

public class CashProductData<Template> where Template : MonoBehaviour
{
    private string name;
    private string prodCode;
    private int amount;
    private int price;

    public void SetCashInfo(string n, string c, int a, int p)
    {
        name = n;
        prodCode = c;
        amount = a;
        price = p;
    }

    public string GetName()
    {
        return name;
    }

    public string GetProdCode()
    {
        return prodCode;
    }

    public int GetAmount()
    {
        return amount;
    }

    public int GetPrice()
    {
        return price;
    }
}
