/*
 * Drives one row of a scrolling upgrade list. The row shows an upgrade's name, level, value,
 * price, discount tag, progress bar and key points, and lets the player buy a level or expand the
 * row. SetItemData binds a row to its data, and OnEnable runs the same refresh sequence when a
 * pooled row returns already initialised. While enabled, gold and language events re-run the flush
 * methods. A saved level can pass maxLevel. The display methods subtract maxLevel until the level
 * is at most maxLevel, and the name gains a star for each subtraction.
 */
using DoozyUI;
using brivario.sdk;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeListItem : MonoBehaviour
{
    public UpgradeData.Data ItemData
    {
        get { return data; }
    }

    private void OnEnable()
    {
        // Captured on every enable. While true, GetUpgradePrice makes YellowCrystal free, and a
        // successful purchase clears it.
        if (null != TutorialController.Instance)
        {
            guideStarted = TutorialController.Instance.crystalUpgradeStarted;
        }
        else
        {
            guideStarted = false;
        }

        // 0 事件监听
        LocalizationManager.OnLocalizeEvent += OnChangeLanguage_Listener;
        // Adding and cutting gold share one handler, because either one only changes whether the
        // price is affordable.
        Messenger<uint, bool, uint>.AddListener(DLEvents.UI_ADD_GOLD, OnChangeGold_Listener);
        Messenger<uint, bool, uint>.AddListener(DLEvents.UI_CUT_GOLD, OnChangeGold_Listener);
        // 1 按钮点击事件
        upgradeButton.onClick.AddListener(OnClickUpgradeButton);
        expandButton.onClick.AddListener(OnClickExpandButton);
        // 2 数据对象List，因为可能重新从池子里重用，所以要检测是否在执行OnInitHandler函数
        // 执行了，才能FlushInfo刷新
        var item = gameObject.GetComponent<SuperScrollView.LoopListViewItem2>();
        // Unity's bool conversion of a component is false when the component is missing or
        // destroyed, so rows without a LoopListViewItem2 skip the refresh.
        if (item && item.IsInitHandlerCalled)
        {
            // 设置对象信息为界面显示
            OnChangeLanguage_Listener();
            FlushUpgradeInfo();
            FlushButtonStatus();
            FlushKeyPointsText();

            // 展开方式一般是列表创建后，默认展开，后面的中途展开需要刷新方法的
            OnExpandChanged();

            CheckVisibleStatus();
        }
    }

    /// <summary>
    /// Undoes each subscription made in OnEnable, so a pooled row stops reacting to events and its
    /// buttons do not collect duplicate listeners on the next enable.
    /// </summary>
    private void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= OnChangeLanguage_Listener;
        Messenger<uint, bool, uint>.RemoveListener(DLEvents.UI_ADD_GOLD, OnChangeGold_Listener);
        Messenger<uint, bool, uint>.RemoveListener(DLEvents.UI_CUT_GOLD, OnChangeGold_Listener);
        upgradeButton.onClick.RemoveListener(OnClickUpgradeButton);
        expandButton.onClick.RemoveListener(OnClickExpandButton);
    }

    /// <summary>
    /// itemDataIndex is what the click handlers check in m_Data. Every display method indexes
    /// m_Data with the enum value minus one.
    /// </summary>
    public void SetItemData(UpgradeData.Data itemData, int itemDataIndex)
    {
        data = itemData;
        this.itemDataIndex = itemDataIndex;

        // The expand state is stored on the data object, so a recycled row shows this entry's
        // state and not the state of the previous entry.
        isExpand = itemData.isExpand;
        icon.sprite = data.icon;

        // 设置对象信息为界面显示
        OnChangeLanguage_Listener();
        FlushUpgradeInfo();
        FlushButtonStatus();
        FlushKeyPointsText();

        // 展开方式一般是列表创建后，默认展开，后面的中途展开需要刷新方法的
        OnExpandChanged();

        CheckVisibleStatus();
    }

    private void OnClickUpgradeButton()
    {
        // ui锁定
        if (UIManager.Instance.ButtonClicksDisabled)
        {
            return;
        }

        if (null == DLSingleton<DataManager>.Instance.UpgradeData.m_Data[itemDataIndex])
        {
            return;
        }

        // Set only for the duration of this handler, so FlushUpgradeInfo plays the key-point and
        // wrap effects for purchases but not for event or enable refreshes.
        buttonIsClicked = true;

        // 1 获取升级的金币
        UpgradeData.UpgradeDataType upgradeDataType = data.upgradeDataType;
        uint price = GetUpgradePrice(upgradeDataType);
        // 2 判断金币是否足够扣除
        if (SaveData.GOLD.GetGold() >= price || price == 0)
        {
            guideStarted = false;

            // The new level is saved before gold is cut. For example, level 4 becomes 5, and
            // FlushUpgradeInfo then reads 5.
            int level = SaveData.GET_UPGRADES_LEVEL(upgradeDataType) + 1;
            SaveData.SET_UPGRADES_LEVEL(upgradeDataType, level);
            if (price > 0)
            {

                SaveData.GOLD.CutGold(price, true, true);
                AnalyticsHelper.TrackConsumeCoin("金币", "升级水晶", (int)price, SaveData.GOLD.GetGold());
            }
            FlushUpgradeInfo(true);
            FlushKeyPointsText();

            // guideStarted was cleared above, so this refresh checks the regular price instead of
            // the free one.
            if (price == 0)
            {
                FlushButtonStatus();
            }

            if (upgradeDataType == UpgradeData.UpgradeDataType.CubeCrater)
            {
                UICaller.SHOW_UNLOCKED_TIP(UICaller.UnlockedTipType.CubeCreater, CubeSetting.ColorType.yellow);
            }

            // 生成魔制品数量/速度/黄水晶数量 升级会发送此消息
            Messenger<UpgradeData.UpgradeDataType>.Broadcast("upgrade-btn-clicked", upgradeDataType);

            if (!SaveData.UPGRADE_BEFORE.VALUE) SaveData.UPGRADE_BEFORE.VALUE = true;

            Messenger<UpgradeData.UpgradeDataType, int>.Broadcast("g-store-upgrade", upgradeDataType, level);
        }
        buttonIsClicked = false;

        // Plays even when the gold check failed and nothing was bought.
        UIManager.PlaySound("LevelUpNormal");
    }

    private void OnClickExpandButton()
    {
        if (null == DLSingleton<DataManager>.Instance.UpgradeData.m_Data[itemDataIndex])
        {
            return;
        }

        isExpand = !isExpand;
        data.isExpand = isExpand;

        // 展开方式一般是列表创建后，默认展开，后面的中途展开需要刷新方法的
        OnExpandChanged();

        var item = gameObject.GetComponent<SuperScrollView.LoopListViewItem2>();
        // Tells the list that this row's height changed, so later rows are repositioned. item is
        // used without a null check, so the component must be present.
        item.ParentListView.OnItemSizeChanged(item.ItemIndex);

        UIManager.PlaySound("Click");
    }

    /// <summary>
    /// An expanded row rotates the arrow 180 degrees and takes the sizeExpand height. A collapsed
    /// row resets the arrow and takes sizeNoExpand.
    /// </summary>
    private void OnExpandChanged()
    {
        var rtf = gameObject.GetComponent<RectTransform>();
        if (isExpand)
        {
            moreInfoArrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
            rtf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeExpand);
        }
        else
        {
            moreInfoArrow.transform.localRotation = Quaternion.Euler(Vector3.zero);
            rtf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeNoExpand);
        }
    }

    /// <summary>
    /// The free price applies only to YellowCrystal while the tutorial flag is set. The regular
    /// price is always looked up for this row's own data.upgradeDataType.
    /// </summary>
    private uint GetUpgradePrice(UpgradeData.UpgradeDataType type)
    {
        if (guideStarted && type == UpgradeData.UpgradeDataType.YellowCrystal)
        {
            return 0;
        }
        else
        {
            return GameSettings.UPGRADE_PRICE(data.upgradeDataType);
        }
    }

    /** 设置多海语言 */
    private void OnChangeLanguage_Listener()
    {
        int maxLevel = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[(int)data.upgradeDataType - 1].maxLevel;
        int levelTmp = SaveData.GET_UPGRADES_LEVEL(data.upgradeDataType);
        string nameString = LocalizationManager.GetTranslation(data.nameTerm);
        // 满级后，在后面积累⋆标记
        while (levelTmp > maxLevel)
        {
            levelTmp -= maxLevel;
            nameString += "⋆";
        }
        nameText.text = nameString;

        descriptionText.text = LocalizationManager.GetTranslation(data.descriptionTerm);

        // 水晶升级功能名称
        FlushKeyPointsText();
        // 水晶升级功能描述
        if (data.upgradeDataType != UpgradeData.UpgradeDataType.CubeCrater)
        {
            featureText.text = LocalizationManager.GetTranslation(data.featureDesTerm);
        }
    }

    /** 设置相关字符 */
    private void OnChangeGold_Listener(uint value, bool showTip, uint total)
    {
        FlushButtonStatus();
    }

    /// <summary>
    /// Refreshes the level, value, price and discount texts. For CubeCrater it then stops. For
    /// other types it places the progress bar between the key points around the wrapped level. When
    /// playParticle is true, it plays the particle effect.
    /// </summary>
    private void FlushUpgradeInfo(bool playParticle = false)
    {
        // 获取数据和等级
        int level = SaveData.GET_UPGRADES_LEVEL(data.upgradeDataType);
        int originLevel = level;
        levelText.text = level.ToString();
        valueText.text = DLUtils.ConvertIntToString(GameSettings.UPGRADE_ADDITION(data.upgradeDataType), 2);
        // 价格
        uint price = GetUpgradePrice(data.upgradeDataType);
        priceText.text = DLUtils.ConvertIntToString(price, 2);
        // 优惠
        int discount;
        // CubeCrater reads its discount from a separate card type. Any positive percentage shows
        // the sale tag.
        if (data.upgradeDataType == UpgradeData.UpgradeDataType.CubeCrater)
        {
            discount = GameSettings.CARDS_ADDITION(CardsData.CardType.CubeCreaterUpgradeDiscount);
        }
        else
        {
            discount = GameSettings.CARDS_ADDITION(CardsData.CardType.CubeUpgradeDiscount);
        }
        bool showSaleStatus = discount > 0;
        saleTag.SetActive(showSaleStatus);
        if (showSaleStatus)
        {
            saleAdditionText.text = discount.ToString() + "%";
        }

        // 魔组升级数值特殊处理
        if (data.upgradeDataType == UpgradeData.UpgradeDataType.CubeCrater)
        {
            cubeCreaterLevelText.text = level.ToString();
            if (playParticle)
            {
                multipleParticle.Play();
            }
            return;
        }

        // 当前级数设置为循环计算
        int maxLevel = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[(int)data.upgradeDataType - 1].maxLevel;
        while (level > maxLevel)
        {
            level -= maxLevel;
        }

        // 当前对象对应数组下标
        int additionIndex = GameSettings.UPGRADE_ADDITION_INDEX(data.upgradeDataType, level);
        int keyPointsLength = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[(int)data.upgradeDataType - 1].levelKeyPoints.Length;
        // Keeps additionIndex + 1 inside levelKeyPoints. With four key points, an index of 3
        // becomes -1, so the bar then runs from 0 up to the first key point.
        while (additionIndex >= keyPointsLength - 1)
        {
            additionIndex -= keyPointsLength;
        }

        progressBar.valueMax = data.levelKeyPoints[additionIndex + 1];
        if (additionIndex > -1)
        {
            progressBar.valueMin = data.levelKeyPoints[additionIndex];
        }
        else
        {
            progressBar.valueMin = 0;
        }
        progressBar.valueCurrent = level;

        // Fires when a purchase lands exactly on a key point, for example when the wrapped level
        // becomes 5 and a key point is 5.
        if (buttonIsClicked && additionIndex > -1 && level == data.levelKeyPoints[additionIndex])
        {
            // 数值设置
            if (playParticle)
            {
                multipleParticle.Play();
            }
            UIManager.PlaySound("LevelUpAdvanced");
        }

        // 极差的处理，但介于"每多10作为1级"的情况只能这样处理
        if (buttonIsClicked && originLevel > 1 && level == 1)
        {
            // 跳到下一组曲线，数值继续上升，所以要更新标题
            OnChangeLanguage_Listener();

            if (playParticle)
            {
                multipleParticle.Play();
            }
            UIManager.PlaySound("LevelUpAdvanced");
        }
    }

    private void FlushButtonStatus()
    {
        uint price = GetUpgradePrice(data.upgradeDataType);
        // 金币不足，不能点击
        upgradeButton.interactable = price == 0 || price <= SaveData.GOLD.GetGold();
    }

    /// <summary>
    /// Builds one line per key point from the localized keyPointsTerm template. |level| becomes the
    /// absolute level: the key point plus levels from finished cycles. |tab| becomes padding that
    /// aligns numbers with fewer digits. |bonus| becomes the bonus followed by "00". Key points up
    /// to the current additionIndex get the second colour and a check mark.
    /// </summary>
    private void FlushKeyPointsText()
    {
        // 当前级数设置为循环计算
        int maxLevel = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[(int)data.upgradeDataType - 1].maxLevel;
        int selfLevel = SaveData.GET_UPGRADES_LEVEL(data.upgradeDataType);
        int preLevel = 0;
        // preLevel adds up the levels of finished cycles. For example, level 25 with maxLevel 10
        // gives selfLevel 5 and preLevel 20.
        while (selfLevel > maxLevel)
        {
            selfLevel -= maxLevel;
            // 记录以前的达成级数
            preLevel += maxLevel;
        }

        int additionIndex = GameSettings.UPGRADE_ADDITION_INDEX(data.upgradeDataType, selfLevel);

        string colorTag = "<color=#9d9d9d>";
        string suffix = "";
        string tab = "  ";
        string padding = tab;


        keyPointsText.text = "";
        for (int i = 0; i < data.levelKeyPoints.Length; i++)
        {
            colorTag = "<color=#9d9d9d>";
            suffix = "";
            padding = tab;

            // Absolute level 25 misses the first test and passes the second, so it gets two tabs.
            // Level 5 gets three tabs, and level 120 gets one.
            if (preLevel + data.levelKeyPoints[i] < 10)
            {
                padding += tab;
            }
            if (preLevel + data.levelKeyPoints[i] < 100)
            {
                padding += tab;
            }

            if (additionIndex >= i)
            {
                colorTag = "<color=#01f6ff>";
                suffix = "  ✓";
            }
            string line = colorTag + LocalizationManager.GetTranslation(data.keyPointsTerm) + suffix + "</color>" + "\n";
            line = line.Replace("|level|", (preLevel + data.levelKeyPoints[i]).ToString());
            line = line.Replace("|tab|", padding);
            // The "00" is appended as text, so a bonus of 3 shows as "300".
            line = line.Replace("|bonus|", data.levelKeyPointBonus[i] + "00");

            keyPointsText.text += line;
        }

    }

    /// <summary>
    /// CubeCrater rows are always shown, with a tip and level label instead of the progress bar and
    /// expand controls. Other rows unlock once UNLOCKED_CUBE + 1 reaches the upgrade's enum value.
    /// For example, UNLOCKED_CUBE 2 unlocks types whose value is at most 3. Locked rows hide their
    /// controls and show lockedText.
    /// </summary>
    private void CheckVisibleStatus()
    {
        if (data.upgradeDataType == UpgradeData.UpgradeDataType.CubeCrater)
        {
            progressBar.gameObject.SetActive(false);
            expandButton.interactable = false;
            moreInfoText.gameObject.SetActive(false);
            moreInfoArrow.SetActive(false);
            cubeCreaterTipText.gameObject.SetActive(true);
            cubeCreaterLevelText.gameObject.SetActive(true);
            lockedText.gameObject.SetActive(false);

            upgradeButton.gameObject.SetActive(true);
            nameText.gameObject.SetActive(true);
            descriptionText.gameObject.SetActive(true);
            valueText.gameObject.SetActive(true);
            icon.gameObject.SetActive(true);
            levelContainer.gameObject.SetActive(true);

            return;
        }
        else
        {
            progressBar.gameObject.SetActive(true);
            cubeCreaterTipText.gameObject.SetActive(false);
            cubeCreaterLevelText.gameObject.SetActive(false);
        }

        // 超过多少级开启
        bool unlock = SaveData.UNLOCKED_CUBE.VALUE + 1 >= (int)data.upgradeDataType;

        // 解锁的等级
        levelContainer.SetActive(unlock);
        barContainer.SetActive(unlock);


        // 可展开情况
        expandButton.interactable = unlock;
        moreInfoText.gameObject.SetActive(unlock);
        moreInfoArrow.SetActive(unlock);
        icon.gameObject.SetActive(unlock);

        // 其他均为锁定的时候的反状态
        upgradeButton.gameObject.SetActive(unlock);
        nameText.gameObject.SetActive(unlock);
        descriptionText.gameObject.SetActive(unlock);
        keyPointsText.gameObject.SetActive(unlock);
        valueText.gameObject.SetActive(unlock);

        lockedText.gameObject.SetActive(!unlock);
    }

    /// <summary>
    /// Stays -1 until SetItemData assigns it.
    /// </summary>
    private int itemDataIndex = -1;

    /// <summary>
    /// Row heights that OnExpandChanged applies through SetSizeWithCurrentAnchors.
    /// </summary>
    public float sizeNoExpand = 280f;
    public float sizeExpand = 800f;

    private UpgradeData.Data data;
    public Text nameText;//名字
    public Text descriptionText;//描述
    public Text keyPointsText;//关键点
    public Text featureText;//显示升级值
    public Text valueText;//显示升级值
    public Text levelText;//等级
    public Text priceText;//价格
    public Text moreInfoText;//详细信息
    public Text cubeCreaterTipText;//魔组生成器的额外展示
    public Text cubeCreaterLevelText;//魔组生成器的额外展示
    public GameObject moreInfoArrow;//详细信息箭头
    public Text lockedText;//达到一定等级解锁
    public GameObject levelContainer;//等级背后的一个容器
    public GameObject barContainer;//升级关卡条背后的一个容器
    public GameObject saleTag;//优惠Tag
    public Text saleAdditionText;//优惠Tag
    public Button upgradeButton;//升级
    public Button expandButton;
    public EnergyBar progressBar;//显示升级水平
    public ParticleSystem multipleParticle;
    public Image icon;

    private bool isExpand = false;
    private bool buttonIsClicked = false;
    private bool guideStarted = false;
}
