/*
 * The scrolling list control on a ScrollRect: one item per index from a prefab, laid out from the
 * top of _content down, each filled through onItemLoaded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AddComponent
{
    public class List : MonoBehaviour
    {
        public RectTransform _content;
        public RectTransform _viewport;
        public Action<ListItemBase> onItemLoaded;

        private System.Collections.Generic.List<ListItemBase> _items = new System.Collections.Generic.List<ListItemBase>();
        private Vector2 _itemSize;

        public void Create(int count, ListItemBase itemPrefab)
        {
            ResetList(count, itemPrefab);
        }

        public void ResetList(int count, ListItemBase itemPrefab)
        {
            foreach (var old in _items)
            {
                if (old != null)
                {
                    old.gameObject.SetActive(false);
                    Destroy(old.gameObject);
                }
            }
            _items.Clear();

            _itemSize = itemPrefab.Size;
            _content.sizeDelta = new Vector2(_content.sizeDelta.x, count * _itemSize.y);

            for (int i = 0; i < count; i++)
            {
                ListItemBase item = Instantiate(itemPrefab, _content, false);
                item.gameObject.name = itemPrefab.gameObject.name + i;
                item.Index = i;
                item.Size = _itemSize;
                item.Position = new Vector2(0, -getItemPosition(i, 0));
                _items.Add(item);
                if (onItemLoaded != null)
                {
                    onItemLoaded(item);
                }
            }
        }

        // Offset from the top of the content to the top of item index, plus height.
        public float getItemPosition(int index, float height)
        {
            return index * _itemSize.y + height;
        }

        public void stopMovement()
        {
            var scrollRect = GetComponent<ScrollRect>();
            if (scrollRect != null)
            {
                scrollRect.StopMovement();
            }
        }
    }
}
