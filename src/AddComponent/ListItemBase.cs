/*
 * Wraps a list row's index and lets callers read or set its size and anchored position through one
 * serialized RectTransform. Two independent selection callbacks can each be fired, and optionally
 * cleared after firing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AddComponent
{
    public class ListItemBase : MonoBehaviour
    {
        public delegate void OnSelectedHandler(ListItemBase item);

        public int Index { get; set; }
        public Vector2 Size
        {
            get { return this._rectTransform.sizeDelta; }
            set { this._rectTransform.sizeDelta = value; }
        }
        public Vector2 Position
        {
            get { return this._rectTransform.anchoredPosition; }
            set { this._rectTransform.anchoredPosition = value; }
        }
        public OnSelectedHandler onSelected;
        public OnSelectedHandler onSelected2;

        /// <summary>
        /// Does nothing when no handler is attached; with clear set, the handler runs once and is
        /// then dropped, so later calls do nothing until it is reassigned.
        /// </summary>
        public void Selected(bool clear = false)
        {
            if (this.onSelected != null)
            {
                this.onSelected(this);
                if (clear)
                {
                    this.onSelected = null;
                }
            }
        }

        public void Selected2(bool clear = false)
        {
            if (this.onSelected2 != null)
            {
                this.onSelected2(this);
                if (clear)
                {
                    this.onSelected2 = null;
                }
            }
        }

        [SerializeField]
        private RectTransform _rectTransform;
    }
}
