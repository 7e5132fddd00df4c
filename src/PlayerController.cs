using UnityEngine;

/// <summary>
/// The finger on the board. Its point is where the camera ray through the finger meets the
/// horizontal plane of a slot; the nearest slot within GameSettings.CONTAINER_RANGE of that point is
/// the one under the finger. A finger going down on a slot picks its cube, drags it over the board
/// and lets it go on the nearest slot (or the ashcan) within range, else back to its own slot. A
/// finger going down on the UFO opens the UFO window.
/// </summary>
public class PlayerController : DLSingleton<PlayerController>
{
    public Transform ui_main_gem_icon;
    public GameObject ui_attackx2_icon;
    public GameObject ui_coinx2_icon;
    [SerializeField]
    private GameObject speedSlider;

    private const float UFO_TAP_RADIUS = 150f;

    private Cube pickedCube;

    public bool CubesPickable { get; set; } = true;

    public bool TurretsPickable { get; set; } = true;

    public void SwitchSpeedSlider(bool value)
    {
        speedSlider.SetActive(value);
    }

    private void Update()
    {
        // The manager is rebuilt after each battle scene load; the finger waits for it.
        CubeManager cubeMgr = GameManager.Instance.CubeManager;
        if (null == cubeMgr)
            return;

        if (Input.GetMouseButtonDown(0))
            FingerDown(cubeMgr, Input.mousePosition);
        if (null == pickedCube)
            return;
        if (Input.GetMouseButtonUp(0))
            FingerUp(cubeMgr, Input.mousePosition);
        else if (Input.GetMouseButton(0))
            FingerMove(cubeMgr, Input.mousePosition);
    }

    private void FingerDown(CubeManager cubeMgr, Vector3 screenPos)
    {
        if (TapUFO(screenPos))
            return;

        float distance;
        CubeContainer slot = NearestContainer(cubeMgr, screenPos, out distance);
        if (null == slot || slot.Locked || null == slot.Cube)
            return;
        if ((slot is ContainerOnTurret) ? !TurretsPickable : !CubesPickable)
            return;

        pickedCube = slot.Cube;
        pickedCube.Settle();
        pickedCube.Dragging = true;
        Messenger<Cube, int>.Broadcast("cube-picked", pickedCube, cubeMgr.CountNormalCubes());
    }

    private void FingerMove(CubeManager cubeMgr, Vector3 screenPos)
    {
        Ray ray = GameManager.MainCamera.ScreenPointToRay(screenPos);
        float t = (cubeMgr.MergePlaneCenterPoint.position.y - ray.origin.y) / ray.direction.y;
        if (t > 0)
            pickedCube.transform.position = ray.origin + ray.direction * t + GameSettings.DRAG_OFFSET;
    }

    private void FingerUp(CubeManager cubeMgr, Vector3 screenPos)
    {
        Cube cube = pickedCube;
        pickedCube = null;
        cube.Dragging = false;

        float distance;
        CubeContainer target = NearestContainer(cubeMgr, screenPos, out distance);
        if (FingerDistance(screenPos, cubeMgr.AshcanContainer.transform) < distance)
            cubeMgr.SellCube(cube);
        else
            cubeMgr.DropCube(cube, target);
    }

    /// <summary>
    /// The nearest merge or turret slot (locked ones too) within CONTAINER_RANGE of the finger, or
    /// null; distance is its distance, or CONTAINER_RANGE when there is none.
    /// </summary>
    private CubeContainer NearestContainer(CubeManager cubeMgr, Vector3 screenPos, out float distance)
    {
        CubeContainer nearest = null;
        distance = GameSettings.CONTAINER_RANGE;
        foreach (var list in new[] { cubeMgr.ContainerOnMergeList, cubeMgr.ContainerOnTurretList })
        {
            foreach (CubeContainer c in list)
            {
                float d = FingerDistance(screenPos, c.transform);
                if (d < distance)
                {
                    distance = d;
                    nearest = c;
                }
            }
        }
        return nearest;
    }

    /// <summary>
    /// Distance from the slot to the finger's point on the horizontal plane through the slot.
    /// </summary>
    private static float FingerDistance(Vector3 screenPos, Transform slot)
    {
        Ray ray = GameManager.MainCamera.ScreenPointToRay(screenPos);
        float t = (slot.position.y - ray.origin.y) / ray.direction.y;
        if (!(t > 0))
            return float.MaxValue;
        return Vector3.Distance(ray.origin + ray.direction * t, slot.position);
    }

    /// <summary>
    /// The UFO is AdsManager's flying object on the "UFO" layer. A tap near its screen point goes
    /// to UIAds, which counts it, takes the UFO away and opens the UFO window.
    /// </summary>
    private bool TapUFO(Vector3 screenPos)
    {
        int ufoLayer = LayerMask.NameToLayer(GameSettings.LAYER_UFO);
        foreach (Transform t in FindObjectsOfType<Transform>())
        {
            if (t.gameObject.layer != ufoLayer)
                continue;
            Vector3 p = GameManager.MainCamera.WorldToScreenPoint(t.position);
            if (p.z <= 0 || new Vector2(p.x - screenPos.x, p.y - screenPos.y).magnitude > UFO_TAP_RADIUS)
                continue;
            UIAds.Instance.OnUFOClicked();
            return true;
        }
        return false;
    }
}
