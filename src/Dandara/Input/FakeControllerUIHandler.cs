/*
 * Bridges UI events to the FakeController. Button clicks, submits and cancels each send a
 * one-frame tap of their configured button. Pointer down and up hold and release another, so a
 * touch held on the element keeps the fake button pressed. Any input left at None does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Dandara.Input
{
	public class FakeControllerUIHandler : MonoBehaviour, 
		IPointerDownHandler, IPointerUpHandler, ISubmitHandler, ICancelHandler
	{
		public FakeController.FakeButtonInput onClickInput = FakeController.FakeButtonInput.None;
		
		[Space]
		public FakeController.FakeButtonInput onPointerInput = FakeController.FakeButtonInput.None;
		public FakeController.FakeButtonInput onSubmitInput = FakeController.FakeButtonInput.None;
		public FakeController.FakeButtonInput onCancelInput = FakeController.FakeButtonInput.None;

		Button _button;

		void Start()
		{
			// The click listener is added only here, so onClickInput must be set before Start and
			// the object needs a Button component.
			if (onClickInput != FakeController.FakeButtonInput.None)
			{
				_button = GetComponent<Button>();
				
				if (_button != null)
				{
					_button.onClick.AddListener(OnClick);
				}
			}
		}

		void OnClick()
		{
			if (onClickInput != FakeController.FakeButtonInput.None)
			{
				PersistentSingleton<FakeController>.instance.SetInputOneFrame(onClickInput);
			}
		}

		public void OnCancel(BaseEventData eventData)
		{
			if (onCancelInput != FakeController.FakeButtonInput.None)
			{
				PersistentSingleton<FakeController>.instance.SetInputOneFrame(onCancelInput);
			}
		}

		public void OnSubmit(BaseEventData eventData)
		{
			if (onSubmitInput != FakeController.FakeButtonInput.None)
			{
				PersistentSingleton<FakeController>.instance.SetInputOneFrame(onSubmitInput);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{	
			if (onPointerInput != FakeController.FakeButtonInput.None)
			{
				// Stays pressed until OnPointerUp; for example, with onPointerInput set to A, A
				// reads as held the whole time the pointer is down.
				PersistentSingleton<FakeController>.instance.PressButton(onPointerInput);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (onPointerInput != FakeController.FakeButtonInput.None)
			{
				PersistentSingleton<FakeController>.instance.ReleaseButton(onPointerInput);
			}
		}
	}
}
