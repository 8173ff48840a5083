// Stand-in for Unity's editor: UnityEditor.Events.UnityEventTools, how a scene or prefab gets the persistent listeners its
// file holds (the scene builders are the editor here). The call must be a public method of a UnityEngine.Object.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEventBase unityEvent, UnityAction call) =>
            unityEvent.AddPersistentCall(Target(call), call.Method.Name);

        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) =>
            unityEvent.AddPersistentCall(Target(call), call.Method.Name, boolArgument: argument);

        private static UnityEngine.Object Target(Delegate call) =>
            call.Target as UnityEngine.Object ?? throw new ArgumentException("a persistent listener calls a method of a UnityEngine.Object");
    }
}
