/*
 * Singleton dialogue box that fades in and out, cross-fades the left and right speaker name
 * plates, and reveals its text one character at a time. SetText lays out the text, snapshots its
 * vertex positions and hides every glyph. Each RevealNextCharacter call stamps the next character
 * with the current unscaled time, and LateUpdate animates the alpha and scale of every stamped
 * glyph from that snapshot. Layout setters, name-plate animations and the open animation are
 * skipped while ShowAtScreenBottom is set. Close clears the reveal times, which stops per-frame
 * vertex writes until the next SetText.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Zalvavia.UI
{
    public class DialogueMenu : Singleton<DialogueMenu>
    {
        /// <summary>
        /// Seconds each character takes to fade and scale in. It is the divisor that normalizes
        /// elapsed time into the curves' 0–1 range.
        /// </summary>
        [SerializeField] private float charFadeDuration = 0.03f;
        [SerializeField] private AnimationCurve charScaleCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        [SerializeField] private AnimationCurve charFadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private TextMeshProUGUI textField;
        [SerializeField] private TMP_Text leftNameField;
        [SerializeField] private TMP_Text rightNameField;
        [SerializeField] private CanvasGroup leftNameGroup;
        [SerializeField] private CanvasGroup rightNameGroup;
        [SerializeField] private Image bgImage;
        
        /// <summary>
        /// Unscaled time at which each character was revealed, indexed like textInfo.characterInfo.
        /// A value of -1 marks a character not yet revealed; null means no text is active.
        /// </summary>
        private float[] _charRevealTime;

        private Tween<float> _canvasTween;
        private Tween<float> _leftGroupTween;
        private Tween<float> _leftGroupXMoveTween;
        private Tween<float> _rightGroupTween;
        private Tween<float> _rightGroupXMoveTween;
        private float _leftGroupOriginX;
        private float _rightGroupOriginX;
        
        private float _yOffset;
        private float _widthNormal;
        private float _widthMonologue;

        public bool ShowAtScreenBottom { get; set; }

        private int _visibleCharacterCount = 0;
        private bool _showPassively, _showing;

        /// <summary>
        /// Vertex positions copied right after layout. Every frame scales from these, so the
        /// scaling never compounds across frames.
        /// </summary>
        private TMP_MeshInfo[] _cachedMeshInfo;

        private Tween<Vector2> _shadeScaleTween;
    
        /// <summary>
        /// Resting size of the background. Open's scale-in tween ends here, and SetMonologue
        /// updates its width.
        /// </summary>
        private Vector2 _originalScale;

        public void SetTextFieldOverride(TextMeshProUGUI txt)
        {
            textField = txt;
        }

        private TMP_Text TextField => textField;

        private void Awake()
        {
            // Starts fully transparent until Open fades it in.
            canvasGroup.alpha = 0;
            
            _originalScale = bgImage.rectTransform.sizeDelta;
            
            // Rest X positions that the speaker slide-in tweens return to.
            _leftGroupOriginX = ((RectTransform)leftNameGroup.transform).anchoredPosition.x;
            _rightGroupOriginX = ((RectTransform)rightNameGroup.transform).anchoredPosition.x;
        }
        
        public static void SetTextAlignment(TextAlignmentOptions o)
        {
            if(Instance.ShowAtScreenBottom)
                return;
            
            Instance.TextField.alignment = o;
        }

        public static void SetMonologue(bool monologue)
        {
            if(Instance.ShowAtScreenBottom)
                return;
            
            var s = Instance.bgImage.rectTransform.sizeDelta;
            // Monologue uses a narrower box: the background is 180 wide instead of 207, and the
            // text 138 instead of 170.
            s.x = monologue ? 180 : 207;
            Instance.bgImage.rectTransform.sizeDelta = s;
            
            // Kept in sync so the next Open's scale tween ends at the new width instead of
            // restoring the old one.
            Instance._originalScale.x = s.x;
            
            var rt = Instance.TextField.rectTransform.sizeDelta;
            rt.x = monologue ? 138 : 170;
            Instance.TextField.rectTransform.sizeDelta = rt;

            Instance.transform.localPosition = Instance.transform.localPosition;
            
            // Image.pixelsPerUnitMultiplier scales how large a sliced sprite's borders render; the
            // lower monologue value draws them larger.
            Instance.bgImage.pixelsPerUnitMultiplier = monologue ? 1.4f : 2f;
        }
        
        public static void SetYOffset(float offset)
        {
            if(Instance.ShowAtScreenBottom)
                return;
            
            // Only stored here; it becomes the local Y position on the next Open.
            Instance._yOffset = offset;
        }
        
        public static void SetLeftSpeakerVisible()
        {
            Instance.SetLeftSpeakerVisibleI();
        }

        private void SetLeftSpeakerVisibleI()
        {
            if(ShowAtScreenBottom)
                return;
            
            // Both alpha tweens are stopped first so the cross-fade below starts from the groups'
            // current alphas. For example, a plate at 0.4 in the middle of a fade-out goes from
            // 0.4 to 1 over 0.2 s instead of jumping.
            if(_leftGroupTween)
                _leftGroupTween.Stop();
            
            if(_rightGroupTween)
                _rightGroupTween.Stop();

            // The slide from 15 units left runs only when the plate isn't already fully shown, so
            // repeating the same speaker does not slide it again.
            if (leftNameGroup.alpha < 1)
            {
                if (_leftGroupXMoveTween)
                    _leftGroupXMoveTween.Stop();
                
                _leftGroupXMoveTween = Tween.From(_leftGroupOriginX - 15)
                    .To(_leftGroupOriginX)
                    .ForTime(.2f)
                    .UnscaledTime()
                    .WithType(TweenType.EaseOut);

                TweenUtility.TweenAnchoredPositionX((RectTransform)leftNameGroup.transform, _leftGroupXMoveTween);
            }
            
            _leftGroupTween = Tween.From(leftNameGroup.alpha)
                .To(1)
                .ForTime(.2f)
                .UnscaledTime();
            
            TweenUtility.TweenAlpha(leftNameGroup, _leftGroupTween);
            
            _rightGroupTween = Tween.From(rightNameGroup.alpha)
                .To(0)
                .ForTime(.2f)
                .UnscaledTime();
            
            TweenUtility.TweenAlpha(rightNameGroup, _rightGroupTween);
        }
        
        public static void SetLeftSpeaker(string speakerName)
        {
            Instance.leftNameField.text = speakerName;
        }
        
        public static void SetRightSpeakerVisible()
        {
            Instance.SetRightSpeakerVisibleI();
        }

        private void SetRightSpeakerVisibleI()
        {
            if(ShowAtScreenBottom)
                return;
            
            if(_leftGroupTween)
                _leftGroupTween.Stop();
            
            if(_rightGroupTween)
                _rightGroupTween.Stop();
            
            // Mirrors the left case: the plate slides in from 15 units right of its rest position.
            if (rightNameGroup.alpha < 1)
            {
                if (_rightGroupXMoveTween)
                    _rightGroupXMoveTween.Stop();
                
                _rightGroupXMoveTween = Tween.From(_rightGroupOriginX + 15)
                    .To(_rightGroupOriginX)
                    .ForTime(.2f)
                    .UnscaledTime()
                    .WithType(TweenType.EaseOut);

                TweenUtility.TweenAnchoredPositionX((RectTransform)rightNameGroup.transform, _rightGroupXMoveTween);
            }

            _leftGroupTween = Tween.From(leftNameGroup.alpha)
                .To(0)
                .ForTime(.2f)
                .UnscaledTime();
            
            TweenUtility.TweenAlpha(leftNameGroup, _leftGroupTween);
            
            _rightGroupTween = Tween.From(rightNameGroup.alpha)
                .To(1)
                .ForTime(.2f)
                .UnscaledTime();
            
            TweenUtility.TweenAlpha(rightNameGroup, _rightGroupTween);
        }
        
        public static void SetRightSpeaker(string speakerName)
        {
            Instance.rightNameField.text = speakerName;
        }

        public static TMP_TextInfo SetText(string text) => Instance.SetTextInternal(text);

        private TMP_TextInfo SetTextInternal(string text)
        {
            TextField.text = text;
            // ForceMeshUpdate builds the glyph geometry immediately, so the character count and
            // vertex snapshot below describe the new text within this same call.
            TextField.ForceMeshUpdate();

            _cachedMeshInfo = TextField.textInfo.CopyMeshInfoVertexData();

            var charCount = TextField.textInfo.characterCount;
            _charRevealTime = new float[charCount];

            for (var i = 0; i < charCount; i++)
            {
                _charRevealTime[i] = -1f;
            }
            
            _visibleCharacterCount = 0;
            HideAllCharacters();
            // Callers can read characterCount from the returned info to know how many
            // RevealNextCharacter calls finish the line.
            return TextField.textInfo;
        }

        public static void RevealNextCharacter() => Instance.RevealNextCharacterI();

        /// <summary>
        /// Each call reveals exactly one character index, including characters such as spaces that
        /// draw nothing. Past the end, or after Close, it does nothing.
        /// </summary>
        private void RevealNextCharacterI()
        {
            if (_charRevealTime == null || _visibleCharacterCount >= _charRevealTime.Length)
                return;

            _charRevealTime[_visibleCharacterCount] = Time.unscaledTime;
            _visibleCharacterCount++;
        }

        private void LateUpdate()
        {
            UpdateVisibleCharacters();
        }

        private void UpdateVisibleCharacters()
        {
            var textInfo = TextField.textInfo;
            if (_charRevealTime == null || _charRevealTime.Length == 0)
                return;

            var now = Time.unscaledTime;
            for (var i = 0; i < textInfo.characterCount; i++)
            {
                // Stops if textInfo reports more characters than SetText recorded.
                if (_charRevealTime.Length <= i)
                    break;
                
                var startTime = _charRevealTime[i];

                // Characters not revealed yet
                if (startTime < 0f)
                    continue;

                // Elapsed time is measured in fade durations. With a duration of 0.03 s, a
                // character revealed 0.015 s ago gives 0.5, which the default EaseInOut curves map
                // to alpha 127 and scale 0.5. From 1 onward the character is fully opaque at scale
                // 1.
                var elapsed = (now - startTime) / charFadeDuration;
                var alpha = 255;
                var scale = 1f;

                if (elapsed < 1f)
                {
                    alpha = (byte)(charFadeCurve.Evaluate(elapsed) * 255f);
                    scale = charScaleCurve.Evaluate(elapsed);
                }
                
                SetCharacterVisual(i, (byte)alpha, scale);
            }

            // Vertices and colors for all characters are uploaded once per frame instead of once
            // per glyph.
            TextField.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices | TMP_VertexDataUpdateFlags.Colors32);
        }

        /// <summary>
        /// Alpha 0 at full scale keeps each glyph in its layout place while it is invisible.
        /// </summary>
        private void HideAllCharacters()
        {
            var textInfo = TextField.textInfo;
            for (var i = 0; i < textInfo.characterCount; i++)
            {
                SetCharacterVisual(i, 0, 1);
            }
            TextField.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices | TMP_VertexDataUpdateFlags.Colors32);
        }

        /// <summary>
        /// Invisible characters have no quad and are skipped. TMP stores each glyph as four
        /// vertices, in the order bottom-left, top-left, bottom-right, top-right.
        /// </summary>
        private void SetCharacterVisual(int index, byte alpha, float scale)
        {
            var textInfo = TextField.textInfo;
            var charInfo = textInfo.characterInfo[index];

            if (!charInfo.isVisible)
                return;

            var materialIndex = charInfo.materialReferenceIndex;
            var vertexIndex = charInfo.vertexIndex;
            
            var meshInfo = textInfo.meshInfo[materialIndex];

            var vertices = meshInfo.vertices;
            var colors = meshInfo.colors32;
    
            var bl = _cachedMeshInfo[materialIndex].vertices[vertexIndex + 0];
            var tl = _cachedMeshInfo[materialIndex].vertices[vertexIndex + 1];
            var br = _cachedMeshInfo[materialIndex].vertices[vertexIndex + 2];
            var tr = _cachedMeshInfo[materialIndex].vertices[vertexIndex + 3];

            // Scaling pivots on the midpoint of the bottom edge, so a growing glyph rises from its
            // bottom instead of expanding from its middle.
            var center = (bl + br) * 0.5f;

            void Apply(int v, Vector3 original)
            {
                var offset = original - center;
                vertices[v] = center + offset * scale;

                // Only the alpha is replaced, which keeps the glyph's own color.
                var c = colors[v];
                c.a = alpha;
                colors[v] = c;
            }

            Apply(vertexIndex + 0, bl);
            Apply(vertexIndex + 1, tl);
            Apply(vertexIndex + 2, br);
            Apply(vertexIndex + 3, tr);
        }

        public static void Open()
        {
            Instance.m_Open();
        }
        
        private void m_Open()
        {
            // _showing is set even in bottom mode so that Close still runs its fade-out there.
            _showing = true;
            
            if(ShowAtScreenBottom)
                return;
            
            // Name plates start empty and hidden so a previous conversation's speakers don't
            // appear before SetLeftSpeakerVisible or SetRightSpeakerVisible is called.
            leftNameField.text = string.Empty;
            leftNameGroup.alpha = 0f;
            
            rightNameField.text = string.Empty;
            rightNameGroup.alpha = 0f;
            
            transform.localPosition = transform.localPosition.WithY(_yOffset);
            
            if(_canvasTween)
                _canvasTween.Stop();
            
            _canvasTween = Tween.From(0)
                .To(1)
                .ForTime(.3f)
                .In(0)
                .UnscaledTime();

            TweenUtility.TweenAlpha(canvasGroup, _canvasTween);

            if(_shadeScaleTween)
                _shadeScaleTween.Stop();
            
            // The background shrinks from 118% to its resting size; for example, a width of 207
            // starts at about 244.
            _shadeScaleTween = Tween<Vector2>.From(_originalScale * 1.18f)
                .To(_originalScale)
                .ForTime(.3f)
                .WithType(TweenType.EaseInOut)
                .UnscaledTime();

            TweenUtility.TweenSizeDelta(bgImage.rectTransform, _shadeScaleTween);
        }

        public static void Close()
        {
            Instance.m_Close();
        }
        
        private void m_Close()
        {
            // This guard keeps a repeated Close from restarting the fade-out.
            if (!_showing)
            {
                return;
            }
            
            _showing = false;
            
            if(_canvasTween)
                _canvasTween.Stop();
            
            _canvasTween = Tween.From(1)
                .To(0)
                .ForTime(.4f)
                .In(.02f)
                .UnscaledTime();

            TweenUtility.TweenAlpha(canvasGroup, _canvasTween);
            // Clearing the reveal times stops LateUpdate from writing vertices and turns
            // RevealNextCharacter into a no-op until SetText runs again.
            _charRevealTime = null;

            if (!ShowAtScreenBottom)
            {
                if(_shadeScaleTween)
                    _shadeScaleTween.Stop();
                
                // The background grows from its current size to 105% while fading out. Open
                // restarts from _originalScale, so this growth does not carry over.
                _shadeScaleTween = Tween<Vector2>.From(bgImage.rectTransform.sizeDelta)
                    .To(bgImage.rectTransform.sizeDelta * 1.05f)
                    .ForTime(.5f)
                    .In(.02f)
                    .WithType(TweenType.EaseInOut)
                    .UnscaledTime();

                TweenUtility.TweenSizeDelta(bgImage.rectTransform, _shadeScaleTween);
            }
        }
    }
    

}
