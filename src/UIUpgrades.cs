using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class UIUpgrades : MonoBehaviour
{
    public LoopListView2 mLoopListView;

    void Start()
    {
        // Item count is fixed at start; later changes to the upgrade table are not picked up.
        mLoopListView.InitListView(DLSingleton<DataManager>.Instance.UpgradeData.m_Data.Length, OnGetItemByIndex);
    }

    private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // Out-of-range or null entries return null, which tells the list there is no item.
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
        itemScript.SetItemData(itemData, index);
        return item;
    }

    public void SetupTutorialAnchor()
    {
        if(null == mLoopListView)
        {
            return;
        }

        LoopListViewItem2 mYellowItem = null;

        // Only items currently shown are searched, so the yellow crystal entry must be scrolled
        // into view first.
        int mCount = this.mLoopListView.ShownItemCount;
        for (int i = 0; i < mCount; ++i)
        {
            LoopListViewItem2 item = mLoopListView.GetShownItemByIndex(i);
            if (null != item)
            {
                UpgradeListItem itemScript = item.GetComponent<UpgradeListItem>();
                if(null != itemScript)
                {
                    UpgradeData.Data mData = itemScript.ItemData;
                    if(null != mData && mData.upgradeDataType == UpgradeData.UpgradeDataType.YellowCrystal)
                    {
                        mYellowItem = item;
                        break;
                    }
                }
            }
        }

        if(null == mYellowItem)
        {
            return;
        }

        Transform mTr = mYellowItem.transform.Find("Upgrade_BT");
        if(null != mTr)
        {
            TutorialAnchor mAnchor = mTr.GetComponent<TutorialAnchor>();
            if(null != mAnchor)
            {
                // Any old anchor is removed first so a recycled item never carries two anchors.
                Destroy(mAnchor);
            }
            mAnchor = mTr.gameObject.AddComponent<TutorialAnchor>();
            mAnchor.anchorName = "Upgrade_BT_Yellow";
        }
    }
    
    public void EnableScroll(bool enable)
    {
        if(null == mLoopListView)
        {
            return;
        }
        ScrollRect mScrollView = mLoopListView.GetComponent<ScrollRect>();
        if(null == mScrollView)
        {
            return;
        }
        mScrollView.enabled = enable;
    }
}
