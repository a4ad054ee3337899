/*
 * Base class for store panels that receive buy and info clicks by card id.
 */
using UnityEngine;

public abstract class StorePanelInterface : MonoBehaviour
{
    public abstract void itemSelected(int id);
    public abstract void infoSelected(int id);
}
