/*
 * Scene component that, in Awake, maps each assigned dialog prefab's concrete type to that prefab.
 * Create<T> instantiates an inactive copy, and the caller must initialise and show it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Dialog
{
    public class DialogFactory : MonoBehaviour
    {
        [SerializeField]
        BaseDialog[] dialogPrefabs;

        Dictionary<Type, BaseDialog> dialogs;

        public T Create<T>() where T : BaseDialog
        {
            // Lookup uses the exact runtime type, so asking for a base type does not find a
            // subclass prefab. When the type is missing, the indexer throws KeyNotFoundException
            // after the assertion.
            Debug.Assert(dialogs.ContainsKey(typeof(T)), string.Format("{0} is not assigned.", typeof(T)));
            T prefab = (T)Instantiate(dialogs[typeof(T)]);
            prefab.gameObject.SetActive(false);
            return prefab;
        }

        void Awake()
        {
            dialogs = new Dictionary<Type, BaseDialog>();
            foreach (var dialog in dialogPrefabs)
            {
                // Two prefabs of the same type fail the assertion, and Dictionary.Add then throws
                // ArgumentException.
                Debug.Assert(!dialogs.ContainsKey(dialog.GetType()), string.Format("{0} is already assigned.", dialog.GetType()));
                dialogs.Add(dialog.GetType(), dialog);
            }
        }
    }
}
