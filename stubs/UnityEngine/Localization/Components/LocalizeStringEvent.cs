// Stand-in for UnityEngine.Localization.Components.LocalizeStringEvent (Localization package): while enabled,
// passes its string's localized text to OnUpdateString now and whenever it changes.
using UnityEngine.Events;

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        /// <summary>
        /// Nothing public sets this string here, while Unity's component has a public
        /// StringReference property for it.
        /// </summary>
        [SerializeField] private LocalizedString _stringReference = new LocalizedString();
        [SerializeField] private UnityEvent<string> _updateString = new UnityEvent<string>();

        private bool _subscribed;

        public UnityEvent<string> OnUpdateString
        {
            get => _updateString;
            set => _updateString = value;
        }

        protected virtual void UpdateString(string value)
        {
            _updateString?.Invoke(value);
        }

        protected virtual void OnEnable()
        {
            Subscribe();
        }

        protected virtual void OnDisable()
        {
            Unsubscribe();
        }

        private void Subscribe()
        {
            if (_subscribed || _stringReference == null)
            {
                return;
            }
            _subscribed = true;
            _stringReference.StringChanged += UpdateString;
        }

        private void Unsubscribe()
        {
            if (!_subscribed)
            {
                return;
            }
            _subscribed = false;
            _stringReference.StringChanged -= UpdateString;
        }
    }
}
