/*
 * Adds an Animator that uses OverlayManager's shared button controller and switches the Button's
 * transition to Animation. Press feedback then comes from that controller's states. The pointer
 * handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonLoader : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private Animator _animator;
	private Button _button;

	void Awake()
	{
		_animator = gameObject.AddComponent<Animator>();
		if (_animator != null) {
			_animator.runtimeAnimatorController = OverlayManager.Instance.ButtonAnimatorController;
		}
		_button = gameObject.GetComponent<Button>();
		if (_button != null) {
			_button.transition = Selectable.Transition.Animation;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
	}
}
