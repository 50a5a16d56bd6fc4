// The title's remaining parts, built from code as its scene file would hold them: the version at the bottom right,
// and the Feedback entry under Quit, which opens the feedback menu (the form, and the Discord invite shown only in
// English; both links go through Application.OpenURL).
using StandIn;
using UnityEngine;

namespace Host
{
    public static class TitleExtras
    {
        public static void Build(Transform canvas, UIMenu mainMenu)
        {
            var version = TitleScene.Label("Version", canvas, new Vector2(800f, -500f), null, null);
            version.gameObject.AddComponent<VersionDisplay>();

            var menu = TitleScene.Menu<FeedbackFormMenu>("FeedbackFormMenu", canvas);
            TitleScene.Label("Title", menu.transform, new Vector2(0f, 300f), TitleScene.Table, "feedback_title");
            var form = TitleScene.Button<MenuButton>("FormBTN", menu.transform, new Vector2(0f, 60f), "feedback_form");
            var discord = TitleScene.Button<MenuButton>("DiscordBTN", menu.transform, new Vector2(0f, 0f), "feedback_discord");
            form.onClick.AddListener(menu.OpenFeedbackGoogleForm);
            discord.onClick.AddListener(menu.OpenDiscordInvite);
            menu.onCancelPressed.AddListener(menu.Close);
            Engine.SetField(menu, "discordBtn", discord);

            var feedback = TitleScene.Button<MenuButton>("FeedbackBTN", mainMenu.transform, new Vector2(0f, -120f), "menu_feedback");
            feedback.onClick.AddListener(mainMenu.OpenFeedbackForm);
            Engine.SetField(mainMenu, "feedbackDialog", menu);
            Engine.SetField(mainMenu, "feedbackDialogFirstSelected", form);
        }
    }
}
