/*
 * Input consumer callbacks: handling started, input updated with the InputProvider, and handling
 * stopped.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;

namespace Zalvavia.Input
{
	public interface IInputHandler
	{
		void OnStartedHandlingInput();
		void OnInputUpdated(InputProvider inputProvider);
		void OnStoppedHandlingInput();
	}
}
