/*
 * Tests drive the shop and the money and skill-point inventory through a level built in SetUp.
 * That level holds a Shopkeeper whose stock holds a rune slot priced 30 and the MoreStun rune
 * priced 50, next to an Inventory, a HintPresenter, an ItemDatabase with an empty item list and a
 * rune inventory holding MoreStun. Each test sets PlayerProfile.Current.currency and then acts
 * through the Shopkeeper, a collectible or Inventory's static members. It then checks the current
 * profile, the profile saved in slot 7 and the events raised. Coins and runes are built through
 * Engine.Build, with their private fields written by Engine.SetField.
 */
using System.Collections.Generic;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The shop, the inventory of money and skill points, and the collectibles that feed them, with the level's
    /// Inventory, rune inventory, hint presenter and item database in place.
    /// </summary>
    public class ShopAndInventoryTests : ProfileFixture
    {
        /// <summary>
        /// SaveSystem.GetProfile(Slot) reads back what was written to this slot, which shows a
        /// change was saved and not only held in memory.
        /// </summary>
        protected override int Slot => 7;
        private Shopkeeper _shop;

        [SetUp]
        public void SetUp()
        {
            Engine.Build(() =>
            {
                new GameObject("Inventory").AddComponent<Inventory>();
                new GameObject("HintPresenter").AddComponent<HintPresenter>();
                Engine.SetField(new GameObject("ItemDatabase").AddComponent<ItemDatabase>(), "items", new List<ItemData>());
                var runes = new GameObject("Artifacts").AddComponent<ArtifactInventory>();
                // The MoreStun rune under the rune inventory shares its name with the shop's rune
                // Tradeable; collecting it marks stock index 1 sold, as
                // ARuneCountsAsSoldOnceCollectedAnywhere checks.
                new GameObject("MoreStun").AddComponent<ArtifactMoreStun>().transform.SetParent(runes.transform);

                _shop = new GameObject("Shopkeeper").AddComponent<Shopkeeper>();
                var stock = new GameObject("Shop").transform;
                stock.SetParent(_shop.transform);
                Engine.SetField(_shop, "shop", stock);
                // Children are added in order, so index 0 is the rune slot at 30 and index 1 is
                // MoreStun at 50.
                AddTradeable(stock, "RuneSlot", RewardKind.RuneSlot, price: 30, id: 1);
                AddTradeable(stock, "MoreStun", RewardKind.Rune, price: 50, id: 2);
            });
            Engine.Step(1);
        }


        [Test]
        public void EnoughMoneyForHoldsFromTheExactPriceUp()
        {
            // 29 is one below the price of 30 and is refused, while exactly 30 is enough.
            PlayerProfile.Current.currency = 29;
            Assert.IsFalse(_shop.EnoughMoneyFor(0));
            PlayerProfile.Current.currency = 30;
            Assert.IsTrue(_shop.EnoughMoneyFor(0));
        }

        [Test]
        public void BuyingSpendsThePriceGivesTheItemAndMarksItSoldForGood()
        {
            PlayerProfile.Current.currency = 70;

            Assert.IsTrue(_shop.Buy(0));
            // 70 - 30 leaves 40, and the rune slot raises maxArtifactSlots from its starting 1 to
            // 2.
            Assert.AreEqual((40, 2, true), (Inventory.Amount, PlayerProfile.Current.maxArtifactSlots, _shop.IsSold(0)));
            // The second Buy fails because the item is sold, even though 40 would still cover the
            // price of 30.
            Assert.IsFalse(_shop.Buy(0));
            Assert.AreEqual(40, SaveSystem.GetProfile(Slot).currency);
        }

        [Test]
        public void AnItemThePlayerCannotAffordIsNotBoughtAndNothingChanges()
        {
            PlayerProfile.Current.currency = 29;

            Assert.IsFalse(_shop.Buy(0));
            Assert.AreEqual((29, 1, false), (Inventory.Amount, PlayerProfile.Current.maxArtifactSlots, _shop.IsSold(0)));
        }

        [Test]
        public void ARuneCountsAsSoldOnceCollectedAnywhere()
        {
            PlayerProfile.Current.currency = 100;
            Assert.IsFalse(_shop.IsSold(1));

            CollectibleRune pickup = null;
            Engine.Build(() => pickup = new GameObject("Rune").AddComponent<CollectibleRune>());
            Engine.SetField(pickup, "artifactID", "MoreStun");
            pickup.Collect();

            // Collecting the rune outside the shop is enough for the shop to treat it as sold, so
            // Buy is refused and all 100 stays.
            Assert.IsTrue(_shop.IsSold(1));
            Assert.IsFalse(_shop.Buy(1));
            Assert.AreEqual(100, Inventory.Amount);
        }

        [Test]
        public void CollectedMoneyIsAddedToTheCurrencyAndSaved()
        {
            PlayerProfile.Current.currency = 5;
            var coin = MakeCoin(7);

            coin.Collect();
            // Three frames pass so the collected coin can be removed before the checks.
            Engine.Step(3);

            // 5 + 7 gives 12, and MoneyChange reports the 7 that was added.
            Assert.AreEqual((12, 7), (PlayerProfile.Current.currency, Inventory.MoneyChange));
            Assert.AreEqual(12, SaveSystem.GetProfile(Slot).currency);
            // A destroyed Unity object compares false, so this shows the coin is gone after
            // collection.
            Assert.IsFalse(coin);
        }

        [Test]
        public void ZeroOrNegativeMoneyIsIgnored()
        {
            PlayerProfile.Current.currency = 5;

            MakeCoin(0).Collect();
            MakeCoin(-3).Collect();
            Engine.Step(3);

            Assert.AreEqual(5, PlayerProfile.Current.currency);
        }

        [Test]
        public void SpendingMoreThanIsHeldChangesNothing()
        {
            PlayerProfile.Current.currency = 20;
            int changes = 0;
            Inventory.HasChanged += () => changes++;

            // 21 is one more than the 20 held, so no money leaves and HasChanged is never raised.
            Inventory.Spend(21);

            Assert.AreEqual((20, 0), (Inventory.Amount, changes));
        }

        [Test]
        public void ASkillPointIsAddedToTheBalanceAndTheLifetimeCountButSpendingLowersOnlyTheBalance()
        {
            CollectibleSkillPoint.CollectGlobal();
            CollectibleSkillPoint.CollectGlobal();
            Inventory.SpendSkillPoints(1);

            // Two collections give a balance of 2 and a lifetime count of 2; spending 1 lowers
            // only the balance, to 1.
            Assert.AreEqual((1, 2), (Inventory.SkillPoints, PlayerProfile.Current.skillPointsEverCollected));
        }

        [Test]
        public void RuneSlotsStopAtFive()
        {
            // Six collections from the starting 1 slot would give 7, so the check shows the cap of
            // 5 holds.
            for (int i = 0; i < 6; i++)
            {
                CollectibleRuneSlot.CollectGlobal();
            }

            Assert.AreEqual(5, PlayerProfile.Current.maxArtifactSlots);
        }

        [Test]
        public void MoneyIsCountedOnceAfterTheLevelIsBuiltAgain()
        {
            // The level is torn down and only a fresh Inventory is built. A currency of 5 and not
            // 10 shows that just one listener handles the event after the rebuild.
            Engine.Reset();
            Engine.Build(() => new GameObject("Inventory").AddComponent<Inventory>());
            PlayerProfile.Current.currency = 0;

            EventCenter.Invoke(new CurrencyCollectedEvent(5));

            Assert.AreEqual(5, PlayerProfile.Current.currency);
        }

        private static MoneyCollectible MakeCoin(int amount)
        {
            MoneyCollectible coin = null;
            Engine.Build(() =>
            {
                coin = new GameObject("Coin").AddComponent<MoneyCollectible>();
                Engine.SetField(coin, "amount", amount);
            });
            return coin;
        }

        /// <summary>
        /// Each Tradeable goes under the stock transform with its kind and price, plus a
        /// SavableState carrying its persistent id.
        /// </summary>
        private static void AddTradeable(Transform stock, string name, RewardKind kind, int price, int id)
        {
            var go = new GameObject(name);
            go.transform.SetParent(stock);
            var tradeable = go.AddComponent<Tradeable>();
            Engine.SetField(tradeable, "kind", kind);
            Engine.SetField(tradeable, "price", price);
            Engine.SetField(go.AddComponent<SavableState>(), "persistentID", id);
        }
    }
}
