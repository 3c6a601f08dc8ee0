/*
 * Base class for popups. It adds an Animator that uses the shared popup controller, wires the
 * optional close button, and plays the popup sound both when the popup opens and when it closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupLoader : MonoBehaviour
{
	public Button CloseButton;

	private bool isUnloaded = false;

	Animator MyAnimator;

	public virtual void Awake()
	{
		MyAnimator = gameObject.AddComponent<Animator>();
		MyAnimator.runtimeAnimatorController = OverlayManager.Instance.PopupAnimatorController;

		if (CloseButton != null) {
			CloseButton.onClick.AddListener(() => {
				Unload();
			});
		}
	}

	public virtual void Start()
	{
		AudioManager.Instance.PlaySound(AudioManager.Instance.PopupClip, false);
	}

	public void Unload()
	{
		// Guarded so that repeated calls, such as a click followed by CleanPopupHolder, play the
		// sound and start the hide only once.
		if (!isUnloaded) {
			isUnloaded = true;
		} else {
			return;
		}
		AudioManager.Instance.PlaySound(AudioManager.Instance.PopupClip, false);
		StartCoroutine(IEUnload());
	}

	public IEnumerator IEUnload()
	{
		GetComponent<Animator>().SetBool("isHide", true);
		// The wait gives the hide animation 0.25 s before the object is destroyed.
		yield return new WaitForSeconds(0.25f);
		Destroy(gameObject);
	}
}
