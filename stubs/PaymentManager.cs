// Stand-in for the store's billing plug-in: it sells nothing; every purchase stays unpaid.
using UnityEngine;

public static class PaymentManager
{
    public static void init()
    {
        Debug.Log("Store: stand-in, nothing is for sale");
    }
}
