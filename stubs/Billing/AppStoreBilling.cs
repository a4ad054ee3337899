// Stands in for the phone's app store billing (in-app purchases): it always answers unpaid; only test code sets PaidForTests.
using UnityEngine;

public static class AppStoreBilling
{
    // Set by tests alone; the stand-in never sets it.
    public static bool PaidForTests;

    public static bool purchase(string productId)
    {
        bool paid = PaidForTests;
        Engine.Print("purchase: " + productId + (paid ? " paid" : " unpaid"));
        return paid;
    }

    public static void consume(string productId)
    {
        Engine.Print("consume: " + productId);
    }
}
