/*
 * Shows a draggable on-screen frame-rate readout that survives scene loads. Awake keeps the first
 * instance as a static singleton and destroys later copies, and Close clears it so a new one can
 * take over. Update averages the per-frame rates over updateInterval seconds, then writes the
 * result to text1 coloured by speed. OnPointerDown records where the press began, and OnDrag moves
 * the panel by the pointer's offset since then, both in the parent's local space.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Stores;


public class FPSCounter : MonoBehaviour,IPointerDownHandler, IDragHandler {
	public static FPSCounter instance;
	public float updateInterval = 0.5f;
	private float accum;
	private int frames;
	private float timeleft;
	private Vector2 originalLocalPointerPosition;
	private Vector3 originalPanelLocalPosition;
	public RectTransform panelRectTransform;
	public RectTransform parentRectTransform;

	public Text text1;

	void Awake (){
		if(instance == null){
			instance = this;
			DontDestroyOnLoad (gameObject.transform);
		}else if (this != instance) {
			Destroy (gameObject);	
		}
	}


	void Start () {
		timeleft = updateInterval;  
	}



	public void OnPointerDown(PointerEventData data)
	{
		originalPanelLocalPosition = panelRectTransform.localPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(
			parentRectTransform, 
			data.position, 
			data.pressEventCamera, 
			out originalLocalPointerPosition
		);
	}

	public void OnDrag(PointerEventData data)
	{
		Vector2 localPointerPosition;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle (
			    parentRectTransform, data.position, data.pressEventCamera, out localPointerPosition)) {
			Vector3 offsetToOriginal = localPointerPosition - originalLocalPointerPosition;
			panelRectTransform.localPosition = originalPanelLocalPosition + offsetToOriginal;
		}
	}

	public void Close(){
		instance = null;
		Destroy (gameObject);
	}

	void Update () {
		timeleft -= Time.deltaTime;
		// Each frame adds timeScale/deltaTime, so 1/0.02 adds 50. While paused (timeScale 0) a
		// frame adds 0 but still counts, so the readout falls toward 0.
		accum += Time.deltaTime > 0 ? Time.timeScale/Time.deltaTime : 0;
		++frames;

		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			text1.text = System.String.Format("{0:F2} FPS",fps);

			if(fps < 10)
				text1.color = Color.red;
			else if(fps < 30)
				text1.color = Color.yellow;
			else
				text1.color = Color.green;
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
