// The store dialog (HeartDialogScript with its coin, heart, booster and skin panels), built in code for the menu and main scenes.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
    /// <summary>
    /// Builds the store dialog and holds the helpers the scene builders share, which make objects
    /// with a RectTransform and fill script fields by name through reflection.
    /// </summary>
    public static class StoreBuilder
    {
        // the heart and coin counts with the store under them; the store, its panels and its messages start hidden
        public static HeartDialogScript Build(Transform parent, bool isInManeMenu)
        {
            var hd = Add<HeartDialogScript>("heartDialog", parent);
            hd.isInManeMenu = isInManeMenu;
            // Order matters here: later lines read the fields this Fill sets, such as
            // heartTimerPanel for its timer texts and bacground for its tabs.
            Fill(hd, hd.transform, "heartCount coinsCount heartCountPanelAnimator heartTimerPanel messagePanel heartConfirmationPanel bacground");
            Fill(hd, hd.heartTimerPanel.transform, "heartTimer numberOfHeartAfterOneHourText");
            Fill(hd, hd.messagePanel.transform, "messageText");
            Fill(hd, hd.heartConfirmationPanel.transform, "heartConfirmationPanel_Text heartConfirmationPanel_btn");
            Go("heartConfirmationPanel_close", hd.heartConfirmationPanel.transform);
            var bg = hd.bacground.transform;
            Fill(hd, bg, "backItem tabs");
            // For coin this makes coinTab under tabs and fills the field coinTabSelected as its
            // child, so each of the four names needs that field on HeartDialogScript.
            foreach (var tab in new[] { "coin", "heart", "booster", "item" })
                Fill(hd, Go(tab + "Tab", hd.tabs.transform).transform, tab + "TabSelected");

            // Each panel is a child of bacground, and Item places its items under the panel and
            // points them back at it.
            var coins = Add<StoreCoinPanel>("coinsMainPanel", bg);
            hd.coinsMainPanel = coins;
            coins.heartDialogScript = hd;
            // The coin panel's in-app store sits on the panel's own object and is linked to the
            // same dialog.
            coins.myketInAppStore = coins.gameObject.AddComponent<InAppStore>();
            coins.myketInAppStore.heartDialogScript = hd;
            coins.adCoinItem = Item("adCoinItem", coins);
            coins.item1 = Item("coinItem1", coins);
            coins.item2 = Item("coinItem2", coins);
            coins.item3 = Item("coinItem3", coins);
            coins.item4 = Item("coinItem4", coins);

            var hearts = Add<StoreHeartPanel>("heartMainPanel", bg);
            hd.heartMainPanel = hearts.gameObject;
            hearts.heartDialogScript = hd;
            hearts.adHeartItem = Item("adHeartItem", hearts);
            hearts.item1 = Item("heartItem1", hearts);
            hearts.item2 = Item("heartItem2", hearts);
            hearts.item3 = Item("heartItem3", hearts);
            hearts.item4 = Item("heartItem4", hearts);

            var boosters = Add<StoreBoosterPanel>("boosterMainPanel", bg);
            hd.boosterMainPanel = boosters.gameObject;
            boosters.heartDialogScript = hd;
            boosters.fastItem = Item("fastItem", boosters);
            boosters.shieldItem = Item("shieldItem", boosters);
            boosters.errorItem = Item("errorItem", boosters);
            Fill(boosters, boosters.transform, "fastBoosterCount shieledBoosterCount errorBoosterCount");
            // The info dialog goes under parent, not under bacground, so hiding the store's
            // background does not hide it; CustomDialog hides it on its own.
            boosters.customDialogScript = CustomDialog(parent);

            var skins = Add<VitualItemsPanel>("itemMainPanel", bg);
            hd.itemMainPanel = skins.gameObject;
            skins.heartDialogScript = hd;
            skins.itemsParent = Go("vitualItems", skins.transform).transform;
            // The skin prefab is made with no panel, so its storePanel stays null. With
            // generalItemIcon hidden here and vitualItemIcon hidden in Item, both icons start off.
            var skin = Item(Engine.Prefab("vitualItem").AddComponent<StoreItem>(), null);
            skin.generalItemIcon.gameObject.SetActive(false);
            skins.itemPrefab = skin;

            // Of the dialog's direct parts, only heartCount, coinsCount and
            // heartCountPanelAnimator stay active.
            Hide(hd.bacground, hd.backItem, hd.messagePanel, hd.heartConfirmationPanel, hd.heartTimerPanel,
                coins.gameObject, hearts.gameObject, boosters.gameObject, skins.gameObject);
            return hd;
        }

        // the info dialog (CustomDialogScript), hidden until shown; the menu's page scripts use it too
        static CustomDialogScript CustomDialog(Transform parent)
        {
            var d = Add<CustomDialogScript>("customDialog", parent);
            Fill(d, d.transform, "title text icon btn");
            Fill(d, d.btn.transform, "btnText");
            Go("customDialogCloseBtn", d.transform);
            Hide(d.gameObject);
            return d;
        }

        // a store item (StoreItem) of a panel: click NAME onBuyClicked / onInfoClicked
        static StoreItem Item(string name, StorePanelInterface panel)
        {
            return Item(Add<StoreItem>(name, panel.transform), panel);
        }

        /// <summary>
        /// Fills a store item's parts and links it to its panel, which may be null. The skin icon,
        /// the active mark and the loading mark start hidden.
        /// </summary>
        static StoreItem Item(StoreItem it, StorePanelInterface panel)
        {
            it.storePanel = panel;
            Fill(it, it.transform, "bg title generalItemIcon vitualItemIcon countBg info offLabel btn activeIcon loading");
            Fill(it, it.btn.transform, "btnTitle btnSubtitle");
            Fill(it, it.offLabel.transform, "offLabelText");
            Fill(it, it.countBg.transform, "countText");
            Hide(it.vitualItemIcon.gameObject, it.activeIcon.gameObject, it.loading);
            return it;
        }

        /// <summary>
        /// SetParent with false keeps the new object's local position, rotation and scale rather
        /// than its world ones. A null parent leaves the object at the scene root.
        /// </summary>
        internal static GameObject Go(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>
        /// Makes a child with Go, adds one component of type T, and returns that component.
        /// </summary>
        internal static T Add<T>(string name, Transform parent) where T : Component
        {
            return Go(name, parent).AddComponent<T>();
        }

        /// <summary>
        /// A null entry throws NullReferenceException when SetActive is called on it.
        /// </summary>
        internal static void Hide(params GameObject[] objects)
        {
            foreach (var go in objects) go.SetActive(false);
        }

        // for each field name: a child object of that name under parent, with the field's component, set in the field
        internal static void Fill(object script, Transform parent, string fields)
        {
            // Names are split on single spaces. Each field is looked up before its object is made,
            // so an unknown name throws MissingFieldException; objects made for earlier names are
            // left in place.
            foreach (var name in fields.Split(' '))
            {
                var f = Field(script.GetType(), name);
                var go = Go(name, parent);
                object value = go;
                // A Transform or RectTransform field gets the new object's transform, and a
                // GameObject field gets the object itself. Any other type gets a new component of
                // exactly that type, so a Text field gets a Text added to a child of the same
                // name.
                if (f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform)) value = go.transform;
                else if (f.FieldType != typeof(GameObject)) value = go.AddComponent(f.FieldType);
                f.SetValue(script, value);
            }
        }

        // sets a field, public or not, of the script or of its base classes
        internal static void Set(object script, string name, object value)
        {
            Field(script.GetType(), name).SetValue(script, value);
        }

        internal static T Field<T>(object script, string name)
        {
            // Casts the field's value to T, so asking for the wrong type throws
            // InvalidCastException.
            return (T)Field(script.GetType(), name).GetValue(script);
        }

        static FieldInfo Field(Type type, string name)
        {
            // Walks from the type up through its base classes. DeclaredOnly looks at one class at
            // a time, which lets private fields of base classes be found, and the most derived
            // class that declares the name wins.
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            // The exception names the starting type, not the class where the search ended.
            throw new MissingFieldException(type.Name, name);
        }
    }
}
