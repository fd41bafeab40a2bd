/*
 * Raises OnDisabled each time Unity disables this component.
 */
using System;
using UnityEngine;

namespace RopeSwinger.Utils
{
    public class Poolable : MonoBehaviour
    {
        public event System.Action OnDisabled = delegate { };
        private void OnDisable() => OnDisabled();
    }
}
