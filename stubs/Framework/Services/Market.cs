// Stand-in for the framework's Kanga.Market and the app store: products priced from a small list; a purchase answers unpaid unless a test marked the product paid.
using System;
using System.Collections;
using Core.Events;
using Core.Utils;

namespace Kanga.Market
{
    public class BankManager : MonoSingleton<BankManager>
    {
        private const string BALANCE_KEY = "bank_balance_";

        public int GetCurrencyBalance(string currency)
        {
            return SaveDataManager.GetInt(BALANCE_KEY + currency, 0);
        }

        internal void SetCurrencyBalance(string currency, int balance)
        {
            SaveDataManager.SetInt(BALANCE_KEY + currency, balance);
        }
    }

    public abstract class Products
    {
        public abstract string GetNoAdsProduct();
    }

    public class Product
    {
        public string localizedPrice;

        public Product(string localizedPrice)
        {
            this.localizedPrice = localizedPrice;
        }
    }

    public class ProductManager : MonoSingleton<ProductManager>
    {
        public enum PurchaseResult
        {
            SUCCESS,
            CANCELLED,
            CANNOT_AFFORD
        }

        private const string PURCHASED_KEY = "store_purchased";
        private const string BOUGHT_KEY = "store_bought";
        private const string NO_ADS_PRICE = "$2.99";
        private const string SHIP_ONE_PRICE = "$1.99";
        private const string SHIP_TWO_PRICE = "$4.99";

        private Products m_products;

        public void RegisterProducts(Products products)
        {
            m_products = products;
            StartCoroutine(FetchStore());
        }

        // The store's catalogue and the player's inventory arrive a frame later, as they would from the network.
        private IEnumerator FetchStore()
        {
            yield return null;
            MarketEvents.SendProductsFetchedEvent();
            InventoryEvents.SendInventoryFetchedEvent(false);
        }

        public Product GetProduct(string id)
        {
            var iapProducts = ApolloGameSettingsManager.Instance.GetGameSettings().iapProducts;
            if (string.IsNullOrEmpty(id) || iapProducts == null)
            {
                return null;
            }
            if (m_products != null && id == m_products.GetNoAdsProduct())
            {
                return new Product(NO_ADS_PRICE);
            }
            if (id == iapProducts.ship1ProductID)
            {
                return new Product(SHIP_ONE_PRICE);
            }
            if (id == iapProducts.ship2ProductID)
            {
                return new Product(SHIP_TWO_PRICE);
            }
            return null;
        }

        // The stand-in store never takes a payment: it answers SUCCESS only for a product a test marked as paid, and keeps it as bought.
        public void BuyProduct(string id, Action<Product, PurchaseResult> callback)
        {
            Console.WriteLine("[store] purchase " + id);
            bool paid = IsPurchased(id);
            if (paid)
            {
                SaveDataManager.SetBool(BOUGHT_KEY, id, true);
            }
            callback(GetProduct(id), paid ? PurchaseResult.SUCCESS : PurchaseResult.CANCELLED);
        }

        public void BuyNoAds(Action<Product, PurchaseResult> callback)
        {
            BuyProduct(m_products.GetNoAdsProduct(), callback);
        }

        public bool HasPurchasedNoAds()
        {
            return m_products != null
                && ApolloGameSettingsManager.Instance.GetGameSettings().iapProducts != null
                && IsPurchased(m_products.GetNoAdsProduct());
        }

        internal static void MarkPurchased(string productId)
        {
            SaveDataManager.SetBool(PURCHASED_KEY, productId, true);
        }

        public bool HasBought(string productId)
        {
            return !string.IsNullOrEmpty(productId) && SaveDataManager.GetBool(BOUGHT_KEY, productId, false);
        }

        private static bool IsPurchased(string productId)
        {
            return !string.IsNullOrEmpty(productId) && SaveDataManager.GetBool(PURCHASED_KEY, productId, false);
        }
    }
}
