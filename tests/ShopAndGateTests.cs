/*
 * Tests of the level's shop and altar on slot 261, driven by key presses after moving the player
 * to a place and waiting. Money comes from a pickup, and prices are checked on screen and against
 * the currency. A restart through ResetCurrentProfile and SetCurrentProfile shows what the save
 * kept. The altar test collects the emblems one at a time, checking the altar's text first with
 * one emblem and then with both.
 */
using Host;
using NUnit.Framework;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The level's shop and altar as the running game joins them: k at the shopkeeper opens the shop, enter buys the
    /// selected item through the confirm menu's Yes, a buy without the money is refused; the altar shows the emblems
    /// held and, with both, its button opens the gate for good.
    /// </summary>
    public class ShopAndGateTests : ProfileFixture
    {
        protected override int Slot => 261;

        private static void PutPlayerAt(Vector2 position)
        {
            LevelManager.Player.Movement.SetPosition(position);
            // The wait lets a pickup or prompt at the new place take effect before the caller
            // checks.
            Program.Run("wait 30");
        }

        /// <summary>Picks up an emblem and closes the collected-item popup.</summary>
        private static void PickUpAt(Vector2 position)
        {
            PutPlayerAt(position);
            Program.Run("wait 60");
            // Enter closes the popup that collecting an emblem opens.
            Program.Run("press enter 10");
        }

        [Test]
        public void BuyingALifeShardWithPickedUpMoneySpendsItsPriceAndItStaysSoldAfterARestart()
        {
            StartLevel();
            PutPlayerAt(ShopPart.MoneyPosition);
            Assert.That(PlayerProfile.Current.currency, Is.EqualTo(ShopPart.MoneyAmount));

            PutPlayerAt(ShopPart.ShopkeeperPosition);
            Program.Run("press k 10");
            Assert.That(Program.Screen(), Does.Contain("Life shard | 30 | Mana shard | 40"));
            Program.Run("press enter 10");
            // The first enter selects the life shard, and the second confirms with Yes.
            Program.Run("press enter 10");
            Assert.That(PlayerProfile.Current.currency, Is.EqualTo(ShopPart.MoneyAmount - 30));
            Assert.That(Program.Screen(), Does.Contain("Life shard 1 / 3"));

            // Dropping the current profile and selecting the slot again reads it from the save, as
            // after a restart.
            SaveSystem.ResetCurrentProfile();
            SaveSystem.SetCurrentProfile(Slot);
            StartLevel();
            PutPlayerAt(ShopPart.ShopkeeperPosition);
            Program.Run("press k 10");
            Assert.That(Shopkeeper.Current.IsSold(0), Is.True);
            // A sold item is listed without its price.
            Assert.That(Program.Screen(), Does.Contain("Life shard | Mana shard | 40"));
        }

        [Test]
        public void ABoughtRuneLandsInTheRuneInventory()
        {
            StartLevel();
            PlayerProfile.Current.currency = 100;
            PutPlayerAt(ShopPart.ShopkeeperPosition);
            Program.Run("press k 10");
            // Four downArrow presses move the selection to the rune item.
            for (int i = 0; i < 4; i++)
            {
                Program.Run("press downArrow 5");
            }
            Program.Run("press enter 10");
            Program.Run("press enter 10");

            Assert.That(ArtifactInventory.GetArtifactByID("MoreStun").Collected, Is.True);
            Assert.That(PlayerProfile.Current.artifacts["MoreStun"].Collected, Is.True);
            // 100 minus the rune's price leaves 20.
            Assert.That(PlayerProfile.Current.currency, Is.EqualTo(20));
        }

        [Test]
        public void ABuyWithoutTheMoneyIsRefusedWithTheCantBuySound()
        {
            StartLevel();
            PutPlayerAt(ShopPart.ShopkeeperPosition);
            Program.Run("press k 10");
            Program.Run("press enter 10");

            // Reads private fields by name: the menu's cantBuySound and whether that sound played.
            var cantBuy = Engine.GetField<Audio.AudioEffect>(Object.FindObjectOfType<ShopMenu>(), "cantBuySound");
            Assert.That(Engine.GetField<bool>(cantBuy, "_playedHere"), Is.True);
            Assert.That(PlayerProfile.Current.currency, Is.EqualTo(0));
            Assert.That(Shopkeeper.Current.IsSold(0), Is.False);
            // No Yes on screen means the confirm menu never opened.
            Assert.That(Program.Screen(), Does.Not.Contain("Yes"));
        }

        [Test]
        public void WithBothEmblemsTheAltarOpensTheGateForGood()
        {
            var player = StartLevel();
            PickUpAt(GatePart.SunEmblemPosition);
            PutPlayerAt(GatePart.AltarPosition);
            Program.Run("press k 10");
            // With only the sun emblem, the altar lists it but does not offer Place the emblems.
            Assert.That(Program.Screen(), Does.Contain("Sun emblem").And.Not.Contain("Moon emblem").And.Not.Contain("Place the emblems"));
            Program.Run("press escape 20");
            Assert.That(Program.Screen(), Does.Contain("Offer"), "the prompt comes back");

            PickUpAt(GatePart.MoonEmblemPosition);
            PutPlayerAt(GatePart.AltarPosition);
            Program.Run("press k 10");
            Assert.That(Program.Screen(), Does.Contain("selected: Place the emblems"));
            Program.Run("press enter 20");
            Program.Run("hold rightArrow 120");
            // Getting more than 50 units past the gate's x shows the gate opened.
            Assert.That(player.transform.position.x, Is.GreaterThan(GatePart.GatePosition.x + 50));

            StartLevel();
            // After a fresh start of the level no Gate object exists, so the opening was kept.
            Assert.That(GameObject.Find("Gate"), Is.Null);
        }
    }
}
