using System;
using UniRx;
using UnityEngine.Purchasing;

namespace LansaNo.App.Master
{
    public static class StoreExtensions
    {
        /// <summary>
        /// Emits the store controller once the codeless store has initialised.
        /// </summary>
        public static IObservable<IStoreController> OnInitializeStream(this CodelessIAPStoreListener self)
        {
            return self.ObserveEveryValueChanged(x => x.IsInitialized())
                .Where(x => x)
                .Take(1)
                .Select(_ => self.StoreController);
        }
    }
}
