/*
 * Links the game data's product list to the platform store. Once game data is available it
 * initializes the purchase service with each product's store ID, and when store products load it
 * keeps each active product that matched a store product, indexed by ID and by location. Callers
 * ask a location for products whose periods and criteria pass right now, with replacement products
 * hiding their originals. Game state changes push those products out through
 * ProductAvailableAtGameState, purchases return as PurchaseDone with the matching game product,
 * and game-product server events merge updates and rebuild the indexes. Init must run first; it
 * wires every listener and catches up on player and game data that already exist.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Model = TaltaTix.Store.Model;
using TaltaTix.Utilities;
using TaltaTix.UserAuthentication;
using TaltaTix.Purchase;
using TaltaTix.Backend;
using TaltaTix.Location;
using GameState = TaltaTix.GameState;

namespace TaltaTix.Store
{
    public class TAStoreService : Singleton<TAStoreService>, IServerEventListener
    {
        public delegate void StorePurchaseDoneHandler(PurchaseResult result, Model.GameProduct gameProduct);
        public delegate void ProductAvailableAtGameStateHandler(IEnumerable<Model.GameProduct> gameProducts, GameState.GameStateModel gameState);
        
        #region Public Members
        public event Action GameProductsUpdated;
        public event Action PurchaseReady;

        public event StorePurchaseDoneHandler PurchaseDone;
        public event ProductAvailableAtGameStateHandler ProductAvailableAtGameState;

        public bool IsPurchaseReady => purchaseService.IsPurchaseReady;

        /// <summary>
        /// Reports readiness only; nothing in this class waits on it.
        /// </summary>
        public bool IsTimeDependentProductsReady => purchaseService.IsProductLoaded && Singleton<TALocationService>.Instance.IsGeoDataAvailable;


        /// <summary>
        /// Call once: every call subscribes the handlers again, so a second call would run each
        /// handler twice per event.
        /// </summary>
        public void Init(IEnumerable<CriterionValidator> criteriaValidators, GameRequest validationRequest, bool isLocalTimezone = true)
        {
            this.isLocalTimezone = isLocalTimezone;

            // Register Criterion Validators
            if (criteriaValidators != null && criteriaValidators.Count() > 0)
            {
                SetCriteriaValidators(criteriaValidators);
            }

            // The assert only reports in builds with assertions enabled; a null request is still
            // passed on below.
            Debug.Assert(validationRequest != null, "Missing ValidationRequest object");
            
            purchaseService.RequestManager.SetReceiptValidationRequest(validationRequest);

            // Listen to player change events
            Authentication.Instance.PlayerService.PlayerAvailable += SetPlayerID;

            // Listen to GameData events
            Authentication.Instance.GameDataService.GameDataAvailable += InitPurchaseService;

            // Listen to store events
            purchaseService.ProductLoaded += ProcessProducts;
            purchaseService.PurchaseReady += OnPurchaseReady;
            purchaseService.PurchaseDone += OnPurchaseDone;

            // Listen for game state changes
            GameState.GameStateManager.Instance.StateChanged += OnGameStateChanged;

            // Player Service is already available and is setup
            if (Authentication.Instance.PlayerService.IsPlayerAvailable)
            {
                SetPlayerID();
            }

            // GameData is already available and is setup
            if (Authentication.Instance.GameDataService.IsGameDataAvailable)
            {
                InitPurchaseService();
            }
            
            // Game-product pushes from the game server arrive in OnServerEvent below.
            BackendService.Instance.RegisterServerEventListener(ConnectionType.GameServer, this, GameProductServerEvent.ActionName);
        }

        public void SetGameReady(bool isGameReady)
        {
            purchaseService.SetGameReady(isGameReady);
        }
        #endregion

        #region Private Members
        private readonly PurchaseService purchaseService = new PurchaseService();
        private readonly PeriodValidator periodValidator = new PeriodValidator();

        private Dictionary<string, CriterionValidator> criteriaValidators;
        /// <summary>
        /// Keyed by ProductID, rebuilt on every ProcessProducts, and null until the first store
        /// product load.
        /// </summary>
        private Dictionary<string, Model.GameProduct> gameProducts;
        /// <summary>
        /// Keyed by product location, which OnGameStateChanged looks up by game state ID.
        /// </summary>
        private Dictionary<int, List<Model.GameProduct>> locationProducts;
        /// <summary>
        /// Selects local or server-timezone server time in GetStoreDateTime.
        /// </summary>
        private bool isLocalTimezone;

        private void SetCriteriaValidators(IEnumerable<CriterionValidator> criteriaValidators)
        {
            this.criteriaValidators = new Dictionary<string, CriterionValidator>();
            foreach (CriterionValidator validator in criteriaValidators)
            {
                // A later validator with the same CriterionType replaces an earlier one.
                this.criteriaValidators[validator.CriterionType] = validator;
            }
        }

        private void SetPlayerID()
        {
            Debug.Assert(Authentication.Instance.PlayerService.IsPlayerAvailable, "Invalid PlayerData state");

            BasePlayerDataModel playerData = Authentication.Instance.PlayerService.Data;
            Debug.Assert(playerData != null, "Missing PlayerData");

            purchaseService.SetPlayerID(playerData.GenericUser.PlayerId);
        }

        private void InitPurchaseService()
        {
            Debug.Assert(Authentication.Instance.GameDataService.IsGameDataAvailable, "Invalid GameData state");

            BaseGameDataModel gameData = Authentication.Instance.GameDataService.Data;
            Debug.Assert(gameData != null, "Missing GameData");

            // Already initialized, no need for second initialization
            if (purchaseService.IsInitialized)
            {
                return;
            }

            // Nothing to do here - store products have not been synced from server
            if (gameData.GameProducts == null || gameData.GameProducts.Length == 0)
            {
                return;
            }

            // The set drops duplicate store IDs, and products without a store ID are never
            // requested from the store.
            HashSet<string> productSet = new HashSet<string>();
            foreach (Model.GameProduct consumer in gameData.GameProducts)
            {
                string storeID = consumer.GetStoreProductID();
                if (!String.IsNullOrEmpty(storeID))
                {
                    productSet.Add(storeID);
                }
            }

            // Initialize the store service
            purchaseService.Init(productSet);
        }

        private void ProcessProducts()
        {
            // Both maps are rebuilt from scratch, so products that became inactive or lost their
            // store product drop out of both.
            locationProducts = new Dictionary<int, List<Model.GameProduct>>();
            gameProducts = new Dictionary<string, Model.GameProduct>();

            BaseGameDataModel gameData = Authentication.Instance.GameDataService.Data;
            Debug.Assert(gameData != null && Authentication.Instance.GameDataService.IsGameDataAvailable, "Game Data not Ready");

            foreach (Model.GameProduct product in gameData.GameProducts)
            {
                if (!product.IsActive)
                {
                    continue;
                }

                
                // The store product is looked up by store ID; the check below drops products left
                // without one.
                product.SetStoreProduct(purchaseService.GetProduct(product.GetStoreProductID()));

                // Ignore products that cannot be bought (App Store Condition)
                if (product.StoreProduct == null)
                {
                    continue;
                }

                AddProduct(product.Location, product);
            }
        }

        private void OnPurchaseReady()
        {
            // Broadcast event
            PurchaseReady?.Invoke();

            // Fire a dummy change event to get consumables
            if (GameState.GameStateManager.Instance.IsInitialized)
            {
                OnGameStateChanged(GameState.GameStateManager.Instance.CurrentState, GameState.GameStateManager.Instance.CurrentState, GameState.GameStateTransition.ZeroTransition);
            }
        }


        private void AddProduct(int location, Model.GameProduct product)
        {
            if (!locationProducts.ContainsKey(location))
            {
                locationProducts[location] = new List<Model.GameProduct>();
            }

            // A second product with the same ProductID overwrites the map entry, but both stay in
            // their location lists.
            gameProducts[product.ProductID] = product;
            locationProducts[location].Add(product);
        }

        /// <summary>
        /// Returns products at a location whose periods and criteria pass now, minus any product
        /// named as OriginalProductID by another passing product. For example, if A and its
        /// replacement B (OriginalProductID A) both pass, only B is returned.
        /// </summary>
        public IEnumerable<Model.GameProduct> GetAvailableConsumables(int location)
        {
            Debug.Assert(locationProducts != null, "Products not initialized");

            try
            {
                List<Model.GameProduct> products = locationProducts[location];
                Debug.Assert(products != null, "Products missing at location");

                var filteredProducts = new Dictionary<string, Model.GameProduct>();
                var excludedProducts = new List<string>();

                foreach (Model.GameProduct product in products)
                {
                    Debug.Assert(product != null, "Empty product found in location: " + location);
                    Debug.Assert(!String.IsNullOrEmpty(product.ProductID), "Empty product found in location: " + location);
                    
                    if (!IsGameProductValid(product))
                    {
                        continue;
                    }

                    // Do not use Enumerable.ToDictionary() to avoid crash
                    filteredProducts[product.ProductID] = product;

                    if (!String.IsNullOrEmpty(product.OriginalProductID))
                    {
                        excludedProducts.Add(product.OriginalProductID);
                    }
                }

                // Removal runs after the loop, so a replacement hides its original whatever their
                // order in the list.
                foreach (string originalProductID in excludedProducts)
                {
                    filteredProducts.Remove(originalProductID);
                }

                return filteredProducts.Values;
            }
            catch (Exception)
            {
            }
            // Any exception while filtering, such as an unknown location or a criterion type with
            // no validator, yields an empty array instead of propagating.
            return new Model.GameProduct[0];
        }

        public Model.GameProduct GetProduct(string productID)
        {
            // Valid only after the first product load; an unknown ID throws KeyNotFoundException.
            return gameProducts[productID];
        }

        public List<Model.Period> GetValidPeriods(Model.GameProduct product)
        {
            return periodValidator.GetValidPeriods(product.Periods);
        }

        public DateTimeRange GetCombinedNearestDateTimeRange(IEnumerable<Model.Period> periods)
        {
            return periodValidator.GetCombinedNearestDateTimeRange(periods);
        }

        public DateTimeRange GetNearestDateTimeRange(Model.Period period)
        {
            return periodValidator.GetNearestDateTimeRange(period);
        }

        public DateTime GetStoreDateTime()
        {
            // isLocalTimezone comes from Init, where it defaults to true.
            return isLocalTimezone ? BackendService.Instance.ServerDateTimeLocal : BackendService.Instance.ServerDateTime;
        }

        private bool IsGameProductValid(Model.GameProduct product)
        {
            // Criteria are evaluated only when the periods pass.
            return periodValidator.IsPeriodsValid(product.Periods) && IsCriteriaValid(product);
        }

        private bool IsCriteriaValid(Model.GameProduct product)
        {
            if (product.Criteria == null)
            {
                // A product without a criteria list has no criterion restrictions.
                return true;
            }

            foreach (Model.Criterion criterion in product.Criteria)
            {
                Debug.Assert(criterion != null, "Empty Criterion, ProductID: " + product.ProductID);
                // A criterion type with no registered validator makes the indexer below throw,
                // which empties GetAvailableConsumables' result for the whole location.
                Debug.Assert(criteriaValidators.ContainsKey(criterion.CriterionType), "Invalid CriterionType: " + criterion.CriterionType);

                CriterionValidator validator = criteriaValidators[criterion.CriterionType];
                Debug.Assert(validator != null, "Empty CriterionValidator, CriterionType: " + criterion.CriterionType);

                try
                {
                    if (!validator.IsValid(product, criterion))
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    // A validator that throws counts as failing, so only this product is dropped,
                    // not the location.
                    return false;
                }
            }

            return true;
        }

        private void OnGameStateChanged(GameState.GameStateModel oldState, GameState.GameStateModel newState, GameState.GameStateTransition transition)
        {
            // Nothing is sent before the store is ready or while no one listens; OnPurchaseReady
            // replays the current state once the store is ready.
            if (!IsPurchaseReady || ProductAvailableAtGameState == null)
            {
                return;
            }

            // The new state's StateID is used as the location key.
            IEnumerable<Model.GameProduct> products = GetAvailableConsumables(newState.StateID);

            // Listeners hear only about states that offer at least one product.
            if (products != null && products.Count() > 0)
            {
                ProductAvailableAtGameState(products, newState);
            }
        }

        public void Purchase(string productID)
        {
            // Requires a completed product load; otherwise the lookup below throws.
            Debug.Assert(gameProducts.ContainsKey(productID), "Invalid ProductID");

            Purchase(gameProducts[productID]);
        }

        public void Purchase(Model.GameProduct product)
        {
            // Dispatch purchase request to the store
            purchaseService.Purchase(product.StoreProduct.definition.id);
        }

        private void OnPurchaseDone(PurchaseResult result)
        {
            // An unmatched store ID reaches listeners with a null product.
            Model.GameProduct product = GetProductFromStoreProductID(result.productID);

            PurchaseDone?.Invoke(result, product);
        }

        private Model.GameProduct GetProductFromStoreProductID(string storeProductID)
        {
            // Linear scan; if several game products share a store ID, the first one found wins.
            foreach (Model.GameProduct product in gameProducts.Values)
            {
                if (product.GetStoreProductID() == storeProductID)
                {
                    return product;
                }
            }

            return null;
        }

        void IServerEventListener.OnServerEvent(ServerEvent serverEvent)
        {
            GameProductServerEvent gameProductServerEvent = serverEvent.ModelData as GameProductServerEvent;
            Debug.Assert(gameProductServerEvent != null, "Server event is not a valid game product!");

            BaseGameDataModel gameData = Authentication.Instance.GameDataService.Data;
            // Updates that arrive before game data is available are dropped, not queued.
            if (gameData == null || !Authentication.Instance.GameDataService.IsGameDataAvailable)
            {
                return;
            }
                
            // Nothing to do here - store products have not been synced from server
            if (gameProductServerEvent.GameProducts == null || gameProductServerEvent.GameProducts.Length == 0)
            {
                return;
            }

            // Store IDs of products in the returned list are fetched before the maps are rebuilt;
            // with an empty list the rebuild happens at once.
            List<Model.GameProduct> newGameProducts = gameData.UpdateGameProducts(gameProductServerEvent.GameProducts);

            // Fetch store items, if needed
            if (newGameProducts.Count > 0)
            {
                HashSet<string> productSet = new HashSet<string>();
                foreach (Model.GameProduct consumer in newGameProducts)
                {
                    string storeID = consumer.GetStoreProductID();
                    if (!String.IsNullOrEmpty(storeID))
                    {
                        productSet.Add(storeID);
                    }
                }

                // The rebuild waits for the fetch so new products can find their store products;
                // on failure the maps and listeners stay as they were.
                purchaseService.FetchAdditionalProducts(productSet, success =>
                {
                    Debug.Assert(success, "IAP Fetch failed, invalid product ID!");
                    if (success)
                    {
                        ProcessProducts();
                        GameProductsUpdated?.Invoke();
                    }
                });
            }
            else
            {
                ProcessProducts();
                GameProductsUpdated?.Invoke();
            }
        }
        #endregion
    }
}
