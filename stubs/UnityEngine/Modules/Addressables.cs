// Stand-in for Unity Addressables (pre-1.0 API) and its ResourceManagement operation: assets are
// the ones the host registered under a key; an unknown key gives a null Result. Loads complete at
// once, so a Completed handler added to the operation runs when it is added.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement;

namespace UnityEngine.ResourceManagement
{
    public interface IAsyncOperation<TObject>
    {
        bool IsDone { get; }
        TObject Result { get; }
        event Action<IAsyncOperation<TObject>> Completed;
    }

    internal sealed class CompletedOperation<TObject> : IAsyncOperation<TObject>
    {
        public CompletedOperation(TObject result) => Result = result;

        public bool IsDone => true;
        public TObject Result { get; }

        public event Action<IAsyncOperation<TObject>> Completed
        {
            add => value?.Invoke(this);
            remove { }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<string, Object> _Assets = new Dictionary<string, Object>();

        /// <summary>Host-only: makes an asset loadable under key.</summary>
        public static void Register(string key, Object asset) => _Assets[key] = asset;

        /// <summary>Host-only: forgets every registered asset.</summary>
        public static void Clear() => _Assets.Clear();

        public static IAsyncOperation<TObject> LoadAsset<TObject>(object key) where TObject : class =>
            new CompletedOperation<TObject>(key != null && _Assets.TryGetValue(key.ToString(), out var asset) ? asset as TObject : null);
    }
}
