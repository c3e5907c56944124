// Stand-in for Unity's Input System (UnityEngine.InputSystem): actions that a host performs.
using System;

namespace UnityEngine.InputSystem
{
    public class InputActionReference : Object
    {
        public InputAction action { get; } = new InputAction();
    }

    public class InputAction
    {
        public struct CallbackContext
        {
        }

        public event Action<CallbackContext> performed;

        // The host's entry: the bound control was actuated.
        public void Perform() => performed?.Invoke(new CallbackContext());
    }
}
