using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Keeps the cubes on the board: buying, moving, merging, swapping, selling and auto merge. Every
/// cube that enters or leaves a slot is saved at once (SaveData.CONTAINER_CUBE_DATA_SAVE/CLEAR), and
/// the constructor puts the saved cubes back. The Enable* flags are the tutorial's gates.
/// </summary>
public class CubeManager
{
    private const float AUTO_MERGE_INTERVAL = 1f;

    public List<Cube> cubeList;

    private Tween autoMergeTween;

    public Transform MergePlaneCenterPoint { get; private set; }
    public List<CubeContainer> ContainerOnMergeList { get; private set; }
    public List<CubeContainer> ContainerOnTurretList { get; private set; }
    public ContainerOnAshcan AshcanContainer { get; private set; }

    public bool EnableBuyCubes { get; private set; } = true;
    public bool LimitCubeNum { get; set; }
    public bool EnableSelling { get; set; } = true;
    public bool EnableCubeSelling { get; set; } = true;
    public bool EnableTurretSelling { get; set; } = true;
    public bool EnableTurretBuild { get; set; } = true;
    public bool EnableTurretToCube { get; set; } = true;
    public bool EnableCubeTurretSwap { get; set; } = true;
    public bool EnableTurretCubeSwap { get; set; } = true;

    public CubeManager(Transform mergePlaneCenterPoint, List<CubeContainer> containerOnMerge, List<CubeContainer> containerOnTurret, ContainerOnAshcan ashcan)
    {
        MergePlaneCenterPoint = mergePlaneCenterPoint;
        ContainerOnMergeList = containerOnMerge;
        ContainerOnTurretList = containerOnTurret;
        AshcanContainer = ashcan;
        cubeList = new List<Cube>();

        FlushNewMergeContainer();
        FlushNewTurretContainer();

        // The saved slots are only read back here; GameManager does not hold this manager yet, so
        // nothing can be saved until the constructor returns.
        RestoreCubes(ContainerOnMergeList, SaveData.CONTAINER_DATA_TYPE.MERGE);
        RestoreCubes(ContainerOnTurretList, SaveData.CONTAINER_DATA_TYPE.TURRET);

        autoMergeTween = DOVirtual.DelayedCall(AUTO_MERGE_INTERVAL, AutoMerge, false).SetLoops(-1);
    }

    private void RestoreCubes(List<CubeContainer> containers, SaveData.CONTAINER_DATA_TYPE type)
    {
        for (int i = 0; i < containers.Count; i++)
        {
            var data = SaveData.CONTAINER_CUBE_DATA_LOAD(type, i);
            if (null != data)
                NewCube(data.Item2, data.Item1, containers[i]);
        }
    }

    public void FlushNewMergeContainer()
    {
        int count = SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE;
        for (int i = 0; i < ContainerOnMergeList.Count; i++)
            ContainerOnMergeList[i].Locked = i >= count;
    }

    public void FlushNewTurretContainer()
    {
        int count = SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE;
        for (int i = 0; i < ContainerOnTurretList.Count; i++)
            ContainerOnTurretList[i].Locked = i >= count;
    }

    public int ContainerIndexOnMerge(CubeContainer container)
    {
        return ContainerOnMergeList.IndexOf(container);
    }

    public int ContainerIndexOnTurret(CubeContainer container)
    {
        return ContainerOnTurretList.IndexOf(container);
    }

    public int CountNormalCubes()
    {
        int count = 0;
        foreach (CubeContainer c in ContainerOnMergeList)
        {
            if (null != c.Cube)
                count++;
        }
        return count;
    }

    public int CountUnlockedMergeCell()
    {
        int count = 0;
        foreach (CubeContainer c in ContainerOnMergeList)
        {
            if (!c.Locked)
                count++;
        }
        return count;
    }

    public int GetCubeMaxLevel()
    {
        int max = 0;
        foreach (Cube cube in cubeList)
        {
            if (cube.CubeLevel > max)
                max = cube.CubeLevel;
        }
        return max;
    }

    public void GetNormalCubes(List<Cube> cubes)
    {
        foreach (CubeContainer c in ContainerOnMergeList)
        {
            if (null != c.Cube)
                cubes.Add(c.Cube);
        }
    }

    public void GetTurrets(List<Cube> cubes)
    {
        foreach (CubeContainer c in ContainerOnTurretList)
        {
            if (null != c.Cube)
                cubes.Add(c.Cube);
        }
    }

    public void GetUnoccupiedTurretContainer(List<CubeContainer> containers)
    {
        foreach (CubeContainer c in ContainerOnTurretList)
        {
            if (!c.Locked && null == c.Cube)
                containers.Add(c);
        }
    }

    /// <summary>
    /// Puts a new cube on the first free open merge slot, or returns null when there is none.
    /// With immediately false it drops in and "cube-settled" follows when it lands.
    /// </summary>
    public Cube AddCube(int level, bool immediately, CubeSetting.ColorType color)
    {
        foreach (CubeContainer c in ContainerOnMergeList)
        {
            if (c.Locked || null != c.Cube)
                continue;
            Cube cube = NewCube(level, color, c);
            SaveData.CONTAINER_CUBE_DATA_SAVE(cube);
            cube.PlayDropAnimation();
            if (immediately)
                cube.Settle();
            return cube;
        }
        return null;
    }

    /// <summary>
    /// Where the finger let the cube go: an empty slot takes it, an equal cube (colour and level)
    /// merges with it, another cube swaps with it. No target, the cube's own slot, a locked slot or
    /// a move the Enable* flags forbid send it back.
    /// </summary>
    public void DropCube(Cube cube, CubeContainer target)
    {
        CubeContainer from = cube.Container;
        bool fromTurret = from is ContainerOnTurret;
        bool toTurret = target is ContainerOnTurret;
        if (null == target || target == from || target.Locked)
        {
            SettleBack(cube);
            return;
        }

        Cube other = target.Cube;
        if (null == other)
        {
            if (!CanMove(fromTurret, toTurret))
            {
                SettleBack(cube);
                return;
            }
            MoveCube(cube, target);
        }
        else if (other.ColorType == cube.ColorType && other.CubeLevel == cube.CubeLevel)
        {
            if (!CanMove(fromTurret, toTurret))
            {
                SettleBack(cube);
                return;
            }
            Messenger<Cube, Cube>.Broadcast("manual-merge-begin", cube, other);
            MergeCubes(cube, other);
            return;
        }
        else
        {
            if ((!fromTurret && toTurret && !EnableCubeTurretSwap) || (fromTurret && !toTurret && !EnableTurretCubeSwap))
            {
                SettleBack(cube);
                return;
            }
            SwapCubes(cube, other);
        }

        if (toTurret)
        {
            Messenger<Cube, bool>.Broadcast("turret-settled", cube, true);
            if (fromTurret)
                Messenger<string, object, object>.Broadcast("simple-trigger", "turret-moved", null, null);
        }
        else
        {
            Messenger<Cube, int>.Broadcast("cube-settled", cube, CountNormalCubes());
        }
    }

    /// <summary>
    /// A cube dropped on the ashcan is sold for SELL_CUBE_PRICE of its level, unless selling it is
    /// switched off; then it goes back.
    /// </summary>
    public void SellCube(Cube cube)
    {
        bool turret = cube.Container is ContainerOnTurret;
        if (!EnableSelling || (turret ? !EnableTurretSelling : !EnableCubeSelling))
        {
            SettleBack(cube);
            return;
        }
        RemoveCube(cube);
        cube.transform.SetParent(AshcanContainer.transform);
        cube.transform.position = AshcanContainer.transform.position;
        SaveData.GOLD.AddGold(GameSettings.SELL_CUBE_PRICE(cube.CubeLevel), true);
        Messenger<Cube>.Broadcast("cube-sold", cube);
    }

    private bool CanMove(bool fromTurret, bool toTurret)
    {
        if (!fromTurret && toTurret)
            return EnableTurretBuild;
        if (fromTurret && !toTurret)
            return EnableTurretToCube;
        return true;
    }

    private void SettleBack(Cube cube)
    {
        cube.SetContainer(cube.Container);
        if (cube.Container is ContainerOnTurret)
            Messenger<Cube, bool>.Broadcast("turret-settled", cube, false);
        else
            Messenger<Cube, int>.Broadcast("cube-settled", cube, CountNormalCubes());
    }

    private Cube NewCube(int level, CubeSetting.ColorType color, CubeContainer container)
    {
        Cube cube = new GameObject("Cube").AddComponent<Cube>();
        cube.InitialCube(level, color);
        container.Cube = cube;
        cube.SetContainer(container);
        cubeList.Add(cube);
        return cube;
    }

    private void MoveCube(Cube cube, CubeContainer target)
    {
        SaveData.CONTAINER_CUBE_DATA_CLEAR(cube);
        cube.Container.Cube = null;
        target.Cube = cube;
        cube.SetContainer(target);
        SaveData.CONTAINER_CUBE_DATA_SAVE(cube);
    }

    private void SwapCubes(Cube a, Cube b)
    {
        // Both slots are cleared before either is written, so neither save overwrites the other.
        CubeContainer slotA = a.Container;
        CubeContainer slotB = b.Container;
        SaveData.CONTAINER_CUBE_DATA_CLEAR(a);
        SaveData.CONTAINER_CUBE_DATA_CLEAR(b);
        slotA.Cube = b;
        slotB.Cube = a;
        a.SetContainer(slotB);
        b.SetContainer(slotA);
        SaveData.CONTAINER_CUBE_DATA_SAVE(a);
        SaveData.CONTAINER_CUBE_DATA_SAVE(b);
    }

    private void RemoveCube(Cube cube)
    {
        cube.transform.DOKill();
        SaveData.CONTAINER_CUBE_DATA_CLEAR(cube);
        cube.Container.Cube = null;
        cubeList.Remove(cube);
        Object.Destroy(cube.gameObject);
    }

    /// <summary>
    /// The two cubes become one cube of the next level on b's slot. Every merge is counted under
    /// excount_cube_merges and its colour key.
    /// </summary>
    private void MergeCubes(Cube a, Cube b)
    {
        CubeContainer target = b.Container;
        RemoveCube(a);
        RemoveCube(b);
        Cube result = NewCube(b.CubeLevel + 1, b.ColorType, target);
        SaveData.CONTAINER_CUBE_DATA_SAVE(result);

        int total = SaveData.GetInt(SaveData.KEY_COUNT_CUBE_MERGES, 0) + 1;
        SaveData.SetInt(SaveData.KEY_COUNT_CUBE_MERGES, total);
        string colorKey = SaveData.KEY_COUNT_CUBE_MERGES + "_" + CubeSetting.StringFromColorType(result.ColorType);
        SaveData.SetInt(colorKey, SaveData.GetInt(colorKey, 0) + 1);

        Messenger<Cube, Cube, Cube>.Broadcast("cubes-merged", a, b, result);
        Messenger<string, int>.Broadcast("game-event-0", "mergecube", total);
    }

    /// <summary>
    /// While auto merge is switched on and has ad time left (or the player is premium), one pair of
    /// equal cubes on the merge slots merges each tick, onto the earlier slot.
    /// </summary>
    private void AutoMerge()
    {
        if (GameManager.Instance.CubeManager != this)
        {
            autoMergeTween.Kill();
            return;
        }
        if (!SaveData.AUTO_MERGE_SWITCH.VALUE || (SaveData.ADS_AUTO_MERGE_TIME.VALUE <= 0 && !SaveData.IS_PREMIUM_USER.VALUE))
            return;

        List<Cube> cubes = new List<Cube>();
        GetNormalCubes(cubes);
        for (int i = 0; i < cubes.Count; i++)
        {
            for (int j = i + 1; j < cubes.Count; j++)
            {
                Cube a = cubes[j];
                Cube b = cubes[i];
                if (!a.Dragging && !b.Dragging && a.ColorType == b.ColorType && a.CubeLevel == b.CubeLevel)
                {
                    MergeCubes(a, b);
                    return;
                }
            }
        }
    }
}
