/*
 * Simulates a gamepad through a Rewired custom controller, found by tag on one player. Callers
 * press, release or tap buttons by enum, and the values are kept in a dictionary. On every Rewired
 * input-source update each entry is written to the controller. A tap sets the value, and a
 * coroutine clears it one frame later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dandara.Input
{
	public class FakeController : PersistentSingleton<FakeController> 
	{
		public enum FakeButtonInput
		{
			None = 0,
			Start = 1,
			Select = 2,
			A = 3,
			X = 4,
			B = 5,
			Y = 6,
			L1 = 7,
			R1 = 8,
			L3 = 9,
			R3 = 10,
			Up = 11,
			Down = 12,
			Left = 13, 
			Right = 14,
			Back = 15
		}

		public int playerID = 0;

		Rewired.Player _player;
		Rewired.CustomController _controller;

		public string customControllerTag = "Fake";

		Dictionary<FakeButtonInput, bool> buttonInputValues = new Dictionary<FakeButtonInput, bool>(20);	

		void Start()
		{				
			_player = Rewired.ReInput.players.GetPlayer(playerID);
			
            _controller = _player.controllers.GetControllerWithTag<Rewired.CustomController>(customControllerTag);
            
            Rewired.ReInput.InputSourceUpdateEvent += OnInputSourceUpdate;

			// Initialize dictionary
			foreach (FakeButtonInput button in System.Enum.GetValues(typeof(FakeButtonInput)))
			{
				if (button == FakeButtonInput.None)
					continue;
					
				ReleaseButton(button);
			}
		}

		public void SetInputOneFrame(FakeButtonInput input)
		{
			if (input == FakeButtonInput.None)
				return;

			StartCoroutine(SetInputOneFrameCoroutine(input));
		}

		System.Collections.IEnumerator SetInputOneFrameCoroutine(FakeButtonInput input)
		{					
			buttonInputValues[input] = true;
			
			yield return null;

			// This release also clears a hold set by PressButton on the same button.
			ReleaseButton(input);
		}

		public void PressButton(FakeButtonInput input)
		{
			if (input == FakeButtonInput.None)
				return;

			buttonInputValues[input] = true;
		}		

		public void ReleaseButton(FakeButtonInput input)
		{
			if (input == FakeButtonInput.None)
				return;

			buttonInputValues[input] = false;
		}

		void OnInputSourceUpdate()
		{			
			foreach (KeyValuePair<FakeButtonInput, bool> entry in buttonInputValues)
			{
				// Controller button index is the enum value minus one, since None takes 0: Start
				// goes to 0, A to 2, Back to 14.
				_controller.SetButtonValue((int) entry.Key - 1, entry.Value);
			}
		}
	}
}
