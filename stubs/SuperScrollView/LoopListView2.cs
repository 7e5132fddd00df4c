// Stand-in for SuperScrollView's LoopListView2, LoopListViewItem2 and ItemPrefabConfData: a list that makes its items from its item prefabs.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SuperScrollView
{
    [Serializable]
    public class ItemPrefabConfData
    {
        public GameObject mItemPrefab;
    }

    public class LoopListViewItem2 : MonoBehaviour
    {
        public int ItemIndex { get; set; }
        public LoopListView2 ParentListView { get; set; }
        public bool IsInitHandlerCalled { get; set; }
        public string ItemPrefabName { get; set; }
    }

    /// <summary>
    /// Shows every item at once (no scrolling window): the items are asked for by index through the
    /// init callback, in order, until the count or a null item. Items live under the content of the
    /// list's ScrollRect (the list itself when none), are named "prefabName_index", and go back to a pool
    /// (inactive) when the list is refreshed.
    /// </summary>
    public class LoopListView2 : MonoBehaviour
    {
        public List<ItemPrefabConfData> ItemPrefabDataList = new List<ItemPrefabConfData>();

        private Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex;
        private int itemTotalCount;
        private readonly List<LoopListViewItem2> shownItems = new List<LoopListViewItem2>();
        private readonly Dictionary<string, List<LoopListViewItem2>> pools = new Dictionary<string, List<LoopListViewItem2>>();

        private Transform Container
        {
            get
            {
                ScrollRect scrollRect = GetComponent<ScrollRect>();
                return scrollRect != null && scrollRect.content != null ? scrollRect.content : transform;
            }
        }

        public int ShownItemCount
        {
            get { return shownItems.Count; }
        }

        /// <summary>
        /// Item prefabs placed as children of the content are templates: they are switched off here.
        /// </summary>
        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex)
        {
            this.onGetItemByIndex = onGetItemByIndex;
            foreach (ItemPrefabConfData data in ItemPrefabDataList)
            {
                if (data.mItemPrefab != null && data.mItemPrefab.transform.parent == Container)
                {
                    data.mItemPrefab.SetActive(false);
                }
            }
            SetListItemCount(itemTotalCount);
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            itemTotalCount = itemCount;
            RefreshAllShownItem();
        }

        public void RefreshAllShownItem()
        {
            foreach (LoopListViewItem2 item in shownItems)
            {
                Recycle(item);
            }
            shownItems.Clear();
            for (int i = 0; i < itemTotalCount; i++)
            {
                LoopListViewItem2 item = onGetItemByIndex(this, i);
                if (item == null)
                {
                    break;
                }
                Place(item, i);
                shownItems.Add(item);
            }
        }

        public LoopListViewItem2 GetShownItemByIndex(int index)
        {
            return index >= 0 && index < shownItems.Count ? shownItems[index] : null;
        }

        /// <summary>
        /// Items are not laid out here, so a size change needs nothing.
        /// </summary>
        public void OnItemSizeChanged(int itemIndex)
        {
        }

        /// <summary>
        /// A pooled item of that prefab (switched on again), else a new clone of the prefab.
        /// </summary>
        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            List<LoopListViewItem2> pool;
            if (pools.TryGetValue(itemPrefabName, out pool) && pool.Count > 0)
            {
                LoopListViewItem2 pooled = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
                pooled.gameObject.SetActive(true);
                return pooled;
            }
            ItemPrefabConfData data = ItemPrefabDataList.Find(d => d.mItemPrefab != null && d.mItemPrefab.name == itemPrefabName);
            if (data == null)
            {
                return null;
            }
            GameObject go = Instantiate(data.mItemPrefab, Container);
            go.SetActive(true);
            LoopListViewItem2 item = go.GetComponent<LoopListViewItem2>();
            if (item == null)
            {
                item = go.AddComponent<LoopListViewItem2>();
            }
            item.ItemPrefabName = itemPrefabName;
            return item;
        }

        private void Place(LoopListViewItem2 item, int index)
        {
            item.ItemIndex = index;
            item.ParentListView = this;
            item.gameObject.name = item.ItemPrefabName + "_" + index;
        }

        private void Recycle(LoopListViewItem2 item)
        {
            if (item == null)
            {
                return;
            }
            item.gameObject.SetActive(false);
            List<LoopListViewItem2> pool;
            if (!pools.TryGetValue(item.ItemPrefabName, out pool))
            {
                pool = new List<LoopListViewItem2>();
                pools[item.ItemPrefabName] = pool;
            }
            pool.Add(item);
        }
    }
}
