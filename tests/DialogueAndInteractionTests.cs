/*
 * Tests checkpoints, the Interactor and dialogues against a DialogueMenu assembled in SetUp. The
 * menu's private fields are wired by name to child UI objects, and _menuText keeps its text field
 * so tests can read the line shown. Checkpoints, talkers and dialogues are built through helpers
 * inside Engine.Build, then stepped one frame. Tests drive them through Interact,
 * OnPlayerEntered/OnPlayerExited and global events. Handlers added to EventCenter are removed
 * before the asserts, so a failing assert cannot leave them registered.
 */
using System.Collections.Generic;
using NUnit.Framework;
using StandIn;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Zalvavia.UI;

namespace Game.Tests
{
    /// <summary>
    /// Checkpoints, the Interactor and dialogues, with the level's Interactor and DialogueMenu in place. The player's
    /// trigger calls OnPlayerEntered/OnPlayerExited, as the level's persistent calls do. Not reached here, as they need
    /// a whole level with its player: interacting by pressing the interact key (the Interactor faces the player to
    /// the target and needs it grounded), dialogue lines advanced by the continue keys (ScenarioInputHandler) and the
    /// speaker names (the player's DialogueActor). Lines without an input handler advance on their own.
    /// </summary>
    public class DialogueAndInteractionTests : ProfileFixture
    {
        protected override int Slot => 62;
        private TMP_Text _menuText;

        [SetUp]
        public void SetUp()
        {
            Engine.Build(() =>
            {
                new GameObject("Interactor").AddComponent<Interactor>();
                var menu = new GameObject("DialogueMenu", typeof(RectTransform)).AddComponent<DialogueMenu>();
                // Every menu part is a child of the menu's RectTransform and set through its
                // private field.
                Engine.SetField(menu, "canvasGroup", menu.gameObject.AddComponent<CanvasGroup>());
                _menuText = UiChild<TextMeshProUGUI>(menu, "Text");
                Engine.SetField(menu, "textField", _menuText);
                Engine.SetField(menu, "leftNameField", UiChild<TextMeshProUGUI>(menu, "LeftName"));
                Engine.SetField(menu, "rightNameField", UiChild<TextMeshProUGUI>(menu, "RightName"));
                Engine.SetField(menu, "leftNameGroup", UiChild<CanvasGroup>(menu, "LeftNameGroup"));
                Engine.SetField(menu, "rightNameGroup", UiChild<CanvasGroup>(menu, "RightNameGroup"));
                Engine.SetField(menu, "bgImage", UiChild<Image>(menu, "Background"));
            });
            Engine.Step(1);
        }


        // ---------------------------------------------------------------- checkpoints

        [Test]
        public void UsingACheckpointSavesItsSceneClearsTheMiniCheckpointAndOpensItsMenu()
        {
            var checkpoint = MakeCheckpoint(mini: false, new Vector2(0, 0));
            // The profile is preset to values that Interact must change, so the asserts prove it
            // wrote them.
            PlayerProfile.Current.sceneOfLatestCheckpoint = "Elsewhere";
            PlayerProfile.Current.miniCheckpointActive = true;
            int menus = 0;
            void Opened(MenuInteractionSubmitEvent<Checkpoint> e) => menus += e.interactable == checkpoint ? 1 : 0;
            EventCenter.AddListener<MenuInteractionSubmitEvent<Checkpoint>>(Opened);

            checkpoint.Interact();

            EventCenter.RemoveListener<MenuInteractionSubmitEvent<Checkpoint>>(Opened);
            // The profile is read back through the save system, so the check covers what was
            // saved, not only the live copy.
            var saved = SaveSystem.GetProfile(Slot);
            Assert.AreEqual((LevelManager.ActiveSceneID, false), (saved.sceneOfLatestCheckpoint, saved.miniCheckpointActive));
            // The visited list holds this scene once.
            CollectionAssert.AreEqual(new[] { LevelManager.ActiveSceneID }, saved.visitedCheckpoints);
            // The checkpoint's menu event is raised once, and the checkpoint stays in its
            // interaction while the menu is open.
            Assert.AreEqual((1, true), (menus, checkpoint.Interacting));
        }

        [Test]
        public void CancellingTheCheckpointMenuEndsTheInteraction()
        {
            var checkpoint = MakeCheckpoint(mini: false, new Vector2(0, 0));
            int stopped = 0;
            void Stopped(InteractionStoppedEvent<Checkpoint> e) => stopped++;
            EventCenter.AddListener<InteractionStoppedEvent<Checkpoint>>(Stopped);
            checkpoint.Interact();

            EventCenter.Invoke(new MenuInteractionCancelEvent<Checkpoint>());
            // The second cancel finds no interaction running and raises no second stop.
            EventCenter.Invoke(new MenuInteractionCancelEvent<Checkpoint>());

            EventCenter.RemoveListener<InteractionStoppedEvent<Checkpoint>>(Stopped);
            Assert.AreEqual((false, 1), (checkpoint.Interacting, stopped));
        }

        [Test]
        public void TouchingAMiniCheckpointSavesItsSpawnAndOffersNoInteraction()
        {
            var mini = MakeCheckpoint(mini: true, new Vector2(40, 8));
            // The facing is changed so the saved facing can be told from the default.
            Engine.SetField(mini, "faceRight", false);

            mini.OnPlayerEntered();

            var saved = SaveSystem.GetProfile(Slot);
            Assert.AreEqual((LevelManager.ActiveSceneID, true), (saved.sceneOfLatestCheckpoint, saved.miniCheckpointActive));
            // The spawn is the mini checkpoint's own position.
            Assert.AreEqual((40f, 8f, false), (saved.miniCheckpointSpawnX, saved.miniCheckpointSpawnY, saved.miniCheckpointFaceRight));
            // A mini checkpoint never becomes the Interactor's target.
            Assert.IsNull(Interactor.InteractableInRange);
        }

        // ---------------------------------------------------------------- interactor

        [Test]
        public void TheInteractorFollowsTheLatestInteractableInRangeAndIgnoresExitsOfOthers()
        {
            var checkpoint = MakeCheckpoint(mini: false, new Vector2(0, 0));
            var talker = MakeTalker();
            var targets = new List<Interactable>();
            void Changed(InteractorTargetChanged e) => targets.Add(e.interactable);
            EventCenter.AddListener<InteractorTargetChanged>(Changed);

            checkpoint.OnPlayerEntered();
            // Entering twice raises no second change event.
            checkpoint.OnPlayerEntered();
            // Entering the talker first clears the checkpoint (a null event), then sets the
            // talker.
            talker.OnPlayerEntered();
            Assert.AreSame(talker, Interactor.InteractableInRange);
            // Leaving a checkpoint that is no longer the target changes nothing.
            checkpoint.OnPlayerExited();
            Assert.AreSame(talker, Interactor.InteractableInRange);
            talker.OnPlayerExited();

            EventCenter.RemoveListener<InteractorTargetChanged>(Changed);
            Assert.IsNull(Interactor.InteractableInRange);
            // The recorded events are the checkpoint, null, the talker, then null.
            CollectionAssert.AreEqual(new Interactable[] { checkpoint, null, talker, null }, targets);
        }

        // ---------------------------------------------------------------- dialogue

        [Test]
        public void ADialogueShowsItsLinesInTurnAndEndsAfterTheLast()
        {
            Dialogue dialogue = null;
            Engine.Build(() => dialogue = MakeDialogue(new GameObject("Sign").transform));
            int started = 0, ended = 0, finished = 0;
            void Started(DialogueStartedEvent e) => started++;
            void Ended(DialogueEndedEvent e) => ended++;
            EventCenter.AddListener<DialogueStartedEvent>(Started);
            EventCenter.AddListener<DialogueEndedEvent>(Ended);
            dialogue.OnDialogueFinished.DynamicCalls += () => finished++;

            dialogue.StartDialogue();
            // The first line shows at once and the started event fires once.
            Assert.AreEqual(("First line.", 1, true), (_menuText.text, started, Dialogue.isAnyDialogueCurrentlyShown));
            // The line types out, then stays about 1.6 s: it takes some 135 frames.
            Engine.Step(120);
            Assert.AreEqual("First line.", _menuText.text);
            Engine.Step(30);
            // The second line is up after 150 frames, and the dialogue has not ended.
            Assert.AreEqual(("Second.", 0), (_menuText.text, ended));
            Engine.Step(130);

            EventCenter.RemoveListener<DialogueStartedEvent>(Started);
            EventCenter.RemoveListener<DialogueEndedEvent>(Ended);
            // About 280 frames cover both lines; the end event and OnDialogueFinished fire once
            // each.
            Assert.AreEqual((1, 1, false), (ended, finished, Dialogue.isAnyDialogueCurrentlyShown));
        }

        [Test]
        public void TalkingToACharacterLastsAsLongAsItsDialogueAndCannotRestartAtOnce()
        {
            var talker = MakeTalker();
            int stopped = 0;
            void Stopped(InteractionStoppedEvent<InteractableWithDialogue> e) => stopped++;
            EventCenter.AddListener<InteractionStoppedEvent<InteractableWithDialogue>>(Stopped);

            talker.Interact();
            Assert.AreEqual((true, "First line."), (talker.Interacting, _menuText.text));
            // After 150 frames the dialogue has moved to its second line, and the talk still runs.
            Engine.Step(150);
            Assert.AreEqual((true, "Second."), (talker.Interacting, _menuText.text));
            // Steps until the talk ends, stopping at 200 frames.
            for (int frame = 0; frame < 200 && talker.Interacting; frame++)
            {
                Engine.Step(1);
            }

            EventCenter.RemoveListener<InteractionStoppedEvent<InteractableWithDialogue>>(Stopped);
            Assert.AreEqual((false, 1), (talker.Interacting, stopped));
            // Right after ending the talker refuses a new interaction; 13 frames later it accepts
            // again.
            Assert.IsFalse(talker.CanInteract);
            Engine.Step(13);
            Assert.IsTrue(talker.CanInteract);
        }

        private static Checkpoint MakeCheckpoint(bool mini, Vector2 position)
        {
            Checkpoint checkpoint = null;
            Engine.Build(() =>
            {
                var go = new GameObject(mini ? "MiniCheckpoint" : "Checkpoint");
                go.transform.position = position;
                checkpoint = go.AddComponent<Checkpoint>();
                // Whether it is a mini checkpoint is a private field set before the first frame.
                Engine.SetField(checkpoint, "miniCheckpoint", mini);
            });
            Engine.Step(1);
            return checkpoint;
        }

        private static InteractableWithDialogue MakeTalker()
        {
            InteractableWithDialogue talker = null;
            Engine.Build(() =>
            {
                talker = new GameObject("Villager").AddComponent<InteractableWithDialogue>();
                var dialogue = MakeDialogue(talker.transform);
                var trigger = new GameObject("Trigger");
                trigger.transform.SetParent(talker.transform);
                // The talker's interaction trigger is a child object.
                Engine.SetField(talker, "interactionTrigger", trigger);
                Engine.SetField(talker, "dialogueToStartOnInteract", dialogue);
            });
            Engine.Step(1);
            return talker;
        }

        private static Dialogue MakeDialogue(Transform parent)
        {
            var go = new GameObject("Dialogue");
            go.transform.SetParent(parent);
            var dialogue = go.AddComponent<Dialogue>();
            // Every dialogue here has the same two lines, which the tests match as text.
            Engine.SetField(dialogue, "dialogueStatements", new List<DialogueStatement> { Line("First line."), Line("Second.") });
            return dialogue;
        }

        private static DialogueStatement Line(string text) =>
            new DialogueStatement { text = new LocalizedString("Dialogue", text), onStatementShown = new UltEvent() };

        private static T UiChild<T>(Component parent, string name) where T : Component
        {
            // UI children are made with a RectTransform, as UI components expect.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }
    }
}
