/*
 * Drives the HUD element that shows which weapon the player holds. It stays transparent until the
 * spear skill is unlocked; after that it shows the spear or sword icon and name, depending on the
 * player's alt-weapon flag. It refreshes on skill-assignment and locale changes. On a weapon
 * switch it also slides itself in from the left and plays a sound. The subscriptions made in Start
 * are removed in OnDestroy.
 */
using Audio;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;


namespace Zalvavia.Input
{
    public class WeaponView : MonoBehaviour
    {

        [SerializeField]
        private TMP_Text text;
        [SerializeField]
        private Image buttonImage;
        [SerializeField]
        private Image weaponImage;
        [SerializeField]
        private Transform weaponContainer;
        [SerializeField]
        private Sprite spearIcon;
        [SerializeField]
        private Sprite swordIcon;
        [SerializeField]
        private AudioEffect switchAudioFX;
        
        private Tween<Vector2> _tfTween;
        private Vector2 _originalWeapPos;
        
        void Start()
        {
            // Captured once as the resting position that every switch animation returns to.
            // Converting from Vector3 to Vector2 drops z.
            _originalWeapPos = transform.localPosition;
            
            LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
            EventCenter.AddListener<SkillAssignmentModifiedEvent>(UpdateView);
            EventCenter.AddListener<PlayerSwitchedWeaponEvent>(OnWeaponSwitched);

            UpdateView();
        }

        /// <summary>
        /// Re-running UpdateView re-reads the weapon names from StringDictionary after the locale
        /// changes.
        /// </summary>
        private void OnLocaleChanged(UnityEngine.Localization.Locale l)
        {
            UpdateView();
        }

        private void OnDestroy()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
            EventCenter.RemoveListener<SkillAssignmentModifiedEvent>(UpdateView);
            EventCenter.RemoveListener<PlayerSwitchedWeaponEvent>(OnWeaponSwitched);
        }

        private void OnWeaponSwitched(PlayerSwitchedWeaponEvent e)
        {
            UpdateView();

            // Stopping the running tween keeps two tweens from driving the position at once when
            // switches come in quick succession.
            if (_tfTween)
            {
                _tfTween.Stop();
            }

            // The slide always starts 10 units left of the stored rest position, not the current
            // position. For example, with rest x 40 it animates from 30 to 40 over 0.15 s, even if
            // a previous slide was interrupted midway.
            _tfTween = Tween<Vector2>.From(_originalWeapPos.PlusX(-10))
                .To(_originalWeapPos)
                .ForTime(.15f)
                .WithType(TweenType.EaseOut);

            TweenUtility.TweenLocalPosition(transform, _tfTween);

            if (switchAudioFX)
            {
                switchAudioFX.Play();
            }
        }

        private void UpdateView(SkillAssignmentModifiedEvent e)
        {
            UpdateView();
        }
        private void UpdateView()
        {
            // While locked, the elements are made transparent instead of this object being
            // deactivated, and the icon and name keep whatever they showed last.
            if (!SkillTree.IsUnlocked("WeaponSpear"))
            {
                text.color = Color.clear;
                buttonImage.color = Color.clear;
                weaponImage.color = Color.clear;
                weaponContainer.gameObject.SetActive(false);
            }
            else
            {
                text.color = Color.white;
                buttonImage.color = Color.white;
                weaponImage.color = Color.white;
                weaponContainer.gameObject.SetActive(true);
                weaponImage.sprite = LevelManager.Player.UsingAltWeapon ? spearIcon : swordIcon;
                text.text = LevelManager.Player.UsingAltWeapon ? StringDictionary.SpearName : StringDictionary.SwordName;
            }
        }

    }
}
