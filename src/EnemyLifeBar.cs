using System;
using EnergyBarToolkit;
using UnityEngine;

/// <summary>
/// Energy bar that keeps itself over a followed object, placing itself according to the render mode
/// of the parent canvas.
/// </summary>
public class EnemyLifeBar : EnergyBarFollowObject
{
	public EnergyBar lifeBar;
	
	public GameObject eliteIcon;
	
	public GameObject bossIcon;
	
	private Canvas _canvas;
	
	private Camera _cameraReference;
	
	// Update is called once per frame
	private void Update () {
		if (followObject != null) {
			// Outside play mode the canvas lookup runs every frame so edit-time reparenting is
			// picked up; in play it runs only while the canvas is missing.
			if (!Application.isPlaying || _canvas == null) {
				_canvas = GetComponentInParent<Canvas>();
				if (_canvas == null) {
					Debug.LogError("This object should be placed under a canvas", this);
				}
			}
			// The camera is looked up again whenever updateLookupReference is set, so a camera
			// swapped at runtime is followed.
			if (!Application.isPlaying || _cameraReference == null || updateLookupReference) {
				_cameraReference = worldCamera.Lookup<Camera>(this);
			}
			UpdateFollowObject();
		}
	}
	
	private void UpdateFollowObject() {
		// With no parent canvas this dereferences null, since Update only logs the missing canvas
		// and carries on.
		switch (_canvas.renderMode) {
			case RenderMode.ScreenSpaceOverlay:
				UpdateFollowObjectScreenSpaceOverlay();
				return;
			case RenderMode.ScreenSpaceCamera:
				UpdateFollowObjectScreenSpaceCamera();
				return;
			case RenderMode.WorldSpace:
				UpdateFollowObjectWorldSpace();
				return;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
	
	private void UpdateFollowObjectScreenSpaceOverlay() {
		UpdateScreenSpace();
	}
	
	private void UpdateFollowObjectScreenSpaceCamera()  {
		UpdateScreenSpace();
	}
	
	
	/// <summary>
	/// Screen point is shifted by half the canvas pixel size so it is relative to the canvas
	/// centre, then divided by scaleFactor to get local units. Example: on a 1080x1920 canvas at
	/// scale 2, screen (540, 960) gives (0, 0), and screen (740, 960) gives local (100, 0).
	/// </summary>
	private void UpdateScreenSpace() {
		if (_cameraReference == null) {
			Debug.LogError("Render Camera must be set for the follow script to work.", this);
			return;
		}
		var pixelRect = _canvas.pixelRect;
		var widthHalf = pixelRect.width/2;
		var heightHalf = pixelRect.height/2;
		var target = _cameraReference.WorldToScreenPoint(followObject.transform.position) + offset;
		target = target - new Vector3(widthHalf, heightHalf);
		// We have to account for the canvas scale so dividing the target position by the scale factor.
		// The scale factor calculation could be done one time only when the scale factor gets updated as opposed
		// to every frame but MadTransform does the position updating so it's probably better this way. 
		target = new Vector3(target.x/_canvas.scaleFactor, target.y/_canvas.scaleFactor);
		MadTransform.SetLocalPosition(transform, target);
	}
	
	private void UpdateFollowObjectWorldSpace()  {
		// In world space the offset is added in world units, not pixels.
		MadTransform.SetPosition(transform, followObject.transform.position + offset);
	}
}
