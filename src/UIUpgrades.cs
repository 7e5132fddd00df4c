/*
 * Fills a recycling list with one row per upgrade data entry, building each row on demand through
 * OnGetItemByIndex. The public SetupTutorialAnchor and EnableScroll put a tutorial anchor on the
 * visible yellow-crystal row's upgrade button and lock or unlock scrolling.
 */
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class UIUpgrades : MonoBehaviour
{
    public LoopListView2 mLoopListView;

    void Start()
    {
        mLoopListView.InitListView(DLSingleton<DataManager>.Instance.UpgradeData.m_Data.Length, OnGetItemByIndex);
    }

    private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // An index outside the data, or a null entry, produces no row.
        if (index < 0 || index >= DLSingleton<DataManager>.Instance.UpgradeData.m_Data.Length)
        {
            return null;
        }
        UpgradeData.Data itemData = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[index];
        if (itemData == null)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem("UpgradeItem");
        UpgradeListItem itemScript = item.GetComponent<UpgradeListItem>();
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }
        // Data is set on every fetch, not only on the first, because a row obtained from
        // NewListViewItem is not marked new here.
        itemScript.SetItemData(itemData, index);
        return item;
    }

    public void SetupTutorialAnchor()
    {
        if(null == mLoopListView)
        {
            return;
        }

        LoopListViewItem2 yellowItem = null;

        // Only rows currently shown are searched, so the yellow-crystal row must be on screen. The
        // first match wins.
        int shownCount = mLoopListView.ShownItemCount;
        for (int i = 0; i < shownCount; ++i)
        {
            LoopListViewItem2 item = mLoopListView.GetShownItemByIndex(i);
            if (null != item)
            {
                UpgradeListItem itemScript = item.GetComponent<UpgradeListItem>();
                if(null != itemScript)
                {
                    UpgradeData.Data itemData = itemScript.ItemData;
                    if(null != itemData && itemData.upgradeDataType == UpgradeData.UpgradeDataType.YellowCrystal)
                    {
                        yellowItem = item;
                        break;
                    }
                }
            }
        }

        if(null == yellowItem)
        {
            return;
        }

        Transform upgradeButton = yellowItem.transform.Find("Upgrade_BT");
        if(null != upgradeButton)
        {
            TutorialAnchor anchor = upgradeButton.GetComponent<TutorialAnchor>();
            if(null != anchor)
            {
                // Any earlier anchor is removed before a fresh one named Upgrade_BT_Yellow is
                // added, so the row keeps a single tutorial anchor.
                Destroy(anchor);
            }
            anchor = upgradeButton.gameObject.AddComponent<TutorialAnchor>();
            anchor.anchorName = "Upgrade_BT_Yellow";
        }
    }
    
    public void EnableScroll(bool enable)
    {
        if(null == mLoopListView)
        {
            return;
        }
        ScrollRect scrollRect = mLoopListView.GetComponent<ScrollRect>();
        if(null == scrollRect)
        {
            return;
        }
        // Disabling the ScrollRect stops dragging and scrolling while leaving the list visible.
        scrollRect.enabled = enable;
    }
}
