/*
 * Tests the static EventCenter: listeners keyed by event type, called in the order they were
 * added, one-shot listeners, and listeners removed during a dispatch. Since EventCenter is static
 * and shared by every test, each test removes its listeners before asserting, so a failed
 * assertion leaves nothing behind. The local functions are passed as method groups, and removal
 * matches the same method.
 */
using System.Collections.Generic;
using NUnit.Framework;

namespace Game.Tests
{
    public class EventCenterTests
    {
        [Test]
        public void ListenersHearOnlyTheirEventTypeInTheOrderAdded()
        {
            var heard = new List<string>();
            void First(SkillAllocatedEvent e) => heard.Add("first " + e.id);
            void Second(SkillAllocatedEvent e) => heard.Add("second " + e.id);
            void Other(FlagAddedEvent e) => heard.Add("flag " + e.id);
            EventCenter.AddListener<SkillAllocatedEvent>(First);
            EventCenter.AddListener<SkillAllocatedEvent>(Second);
            // The FlagAddedEvent listener shows that a listener for another type is not called by
            // this invoke.
            EventCenter.AddListener<FlagAddedEvent>(Other);

            EventCenter.Invoke(new SkillAllocatedEvent("Dash"));

            EventCenter.RemoveListener<SkillAllocatedEvent>(First);
            EventCenter.RemoveListener<SkillAllocatedEvent>(Second);
            EventCenter.RemoveListener<FlagAddedEvent>(Other);
            // Only the two SkillAllocatedEvent listeners heard it, first before second, both given
            // the event's id.
            CollectionAssert.AreEqual(new[] { "first Dash", "second Dash" }, heard);
        }

        [Test]
        public void AOnceListenerHearsOneEventAndARemovedListenerNone()
        {
            int once = 0, removed = 0, kept = 0;
            void Once(LanguageChangedEvent e) => once++;
            void Removed(LanguageChangedEvent e) => removed++;
            void Kept(LanguageChangedEvent e) => kept++;
            EventCenter.AddListenerOnce<LanguageChangedEvent>(Once);
            EventCenter.AddListener<LanguageChangedEvent>(Removed);
            EventCenter.AddListener<LanguageChangedEvent>(Kept);
            EventCenter.RemoveListener<LanguageChangedEvent>(Removed);

            // Invoke with no argument is called twice, so the once-listener is seen to drop after
            // its first call.
            EventCenter.Invoke<LanguageChangedEvent>();
            EventCenter.Invoke<LanguageChangedEvent>();

            EventCenter.RemoveListener<LanguageChangedEvent>(Kept);
            // Once heard one of the two invokes, the listener removed before any invoke heard
            // none, and Kept heard both.
            Assert.AreEqual((1, 0, 2), (once, removed, kept));
        }

        [Test]
        public void AListenerRemovingItselfWhileCalledStillLetsTheOthersHear()
        {
            int others = 0;
            // self is declared null first so the lambda can refer to itself when it removes
            // itself.
            System.Action<LevelGeometryChangedEvent> self = null;
            self = e => EventCenter.RemoveListener(self);
            void Other(LevelGeometryChangedEvent e) => others++;
            EventCenter.AddListener(self);
            EventCenter.AddListener<LevelGeometryChangedEvent>(Other);

            EventCenter.Invoke<LevelGeometryChangedEvent>();
            EventCenter.Invoke<LevelGeometryChangedEvent>();

            EventCenter.RemoveListener<LevelGeometryChangedEvent>(Other);
            // Other heard both invokes, so self removing itself during the first dispatch did not
            // stop Other being called.
            Assert.AreEqual(2, others);
        }
    }
}
