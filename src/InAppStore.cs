/*
 * Buys a product through AppStoreBilling and reports the result to the heart dialog: success with
 * the product id, failure as a message.
 */
using UnityEngine;

public class InAppStore : MonoBehaviour
{
    public HeartDialogScript heartDialogScript;

    public void purchaseProduct(string productId)
    {
        if (AppStoreBilling.purchase(productId))
        {
            heartDialogScript.coinsPurchesFinishSucsesfully(productId);
        }
        else
        {
            heartDialogScript.showMessage("خرید انجام نشد");
        }
    }

    public void consume(string productId)
    {
        AppStoreBilling.consume(productId);
    }
}
