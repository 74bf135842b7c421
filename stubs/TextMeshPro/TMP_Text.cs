// Stand-in for TextMesh Pro's TMP_Text and TextMeshProUGUI (not the package): keeps text, colour and font material, and finds the <link> tags of the text; draws nothing.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex LinkTag = new Regex("<link=[\"']?([^\"'>]*)[\"']?>(.*?)</link>", RegexOptions.Singleline);

        private string _text = string.Empty;
        [System.NonSerialized] private TMP_TextInfo _textInfo;
        [System.NonSerialized] private string _textInfoOf;

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public Material fontMaterial { get; set; }

        /// <summary>The links of the current text, found again whenever the text has changed.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (_textInfo == null)
                {
                    _textInfo = new TMP_TextInfo();
                }
                if (!ReferenceEquals(_textInfoOf, _text))
                {
                    _textInfoOf = _text;
                    MatchCollection links = LinkTag.Matches(_text);
                    _textInfo.linkInfo = new TMP_LinkInfo[links.Count];
                    for (int i = 0; i < links.Count; i++)
                    {
                        _textInfo.linkInfo[i] = new TMP_LinkInfo(links[i].Groups[1].Value);
                    }
                }
                return _textInfo;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        public int linkCount
        {
            get { return linkInfo.Length; }
        }
    }

    public struct TMP_LinkInfo
    {
        private readonly string _id;

        public TMP_LinkInfo(string id)
        {
            _id = id;
        }

        public string GetLinkID()
        {
            return _id;
        }
    }
}
