/*
 * A Store subclass that overrides nothing, so every call uses the base behaviour: JSON loading and
 * empty service methods.
 */
using MiniJSON;
using ArabicSupport;
using TouchScript.Gestures;
using TouchScript;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace Quark
{
    public class QuarkReignStore : Store
    {
        public QuarkReignStore()
        {
        }

    }
}
