/*
 * A plain data holder for a purchasable item's title, icon and price.
 */
using UnityEngine;
public class VitualItem {
    public string title;

    public string icon;

    public int price;
}
