// Stand-in for Unity IAP's CodelessIAPStoreListener (Unity IAP, UnityEngine.Purchasing): no store is reached.
// It hands out the Apple extensions and the store's products; a restore answers a second later that it
// succeeded, and a product has a receipt only when a test's own call put its id in ownedProducts (cleared
// by Engine.Reset), so by default nothing was bought.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class CodelessIAPStoreListener
    {
        /// Seconds the stand-in store takes to answer a restore.
        public const float ANSWER_TIME = 1f;

        /// The stand-in's own setting for tests: ids of the products the player has bought.
        public static readonly List<string> ownedProducts = new List<string>();

        private static CodelessIAPStoreListener s_instance;

        static CodelessIAPStoreListener()
        {
            Engine.onReset += () => { ownedProducts.Clear(); s_instance = null; };
        }

        public static CodelessIAPStoreListener Instance
        {
            get { return s_instance ?? (s_instance = new CodelessIAPStoreListener()); }
        }

        private readonly StandInStore m_store = new StandInStore();

        public IExtensionProvider ExtensionProvider { get { return m_store; } }

        public IStoreController StoreController { get { return m_store; } }

        private class StandInStore : IExtensionProvider, IAppleExtensions, IStoreController
        {
            private readonly ProductCollection m_products = new ProductCollection();

            public ProductCollection products { get { return m_products; } }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> p_callback)
            {
                float l_answerTime = Time.time + ANSWER_TIME;
                Action l_wait = null;
                l_wait = () =>
                {
                    if (Time.time < l_answerTime) return;
                    Engine.onFrame -= l_wait;
                    Engine.Log("store: purchases restored");
                    p_callback(true);
                };
                Engine.onFrame += l_wait;
            }
        }
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> p_callback);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public class ProductCollection
    {
        public Product WithID(string p_id)
        {
            return new Product(p_id);
        }
    }

    public class Product
    {
        private readonly string m_id;

        public Product(string p_id)
        {
            m_id = p_id;
        }

        public bool hasReceipt { get { return CodelessIAPStoreListener.ownedProducts.Contains(m_id); } }
    }
}
