// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): only what the game calls; UXML is read with System.Xml.Linq.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex, None }

    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        public StyleEnum(T v) { value = v; }
        public T value { get; set; }
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => EqualityComparer<T>.Default.Equals(a.value, b.value);
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !(a == b);
        public bool Equals(StyleEnum<T> other) => this == other;
        public override bool Equals(object obj) => obj is StyleEnum<T> s && this == s;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    public interface IStyle
    {
        StyleEnum<DisplayStyle> display { get; set; }
    }

    class InlineStyle : IStyle
    {
        public StyleEnum<DisplayStyle> display { get; set; }
    }

    public class VisualElement
    {
        readonly List<VisualElement> m_children = new List<VisualElement>();
        readonly IStyle m_style = new InlineStyle();
        public string name { get; set; } = "";
        public IStyle style => m_style;
        public VisualElement parent { get; private set; }

        public void Add(VisualElement child)
        {
            child.parent?.m_children.Remove(child);
            child.parent = this;
            m_children.Add(child);
        }

        internal T Find<T>(string name) where T : VisualElement
        {
            if (this is T t && (name == null || this.name == name)) return t;
            foreach (VisualElement c in m_children)
            {
                T found = c.Find<T>(name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public static class UQueryExtensions
    {
        /// <summary>
        /// className is ignored here, so only the type and name are matched. Unity's Q also filters
        /// by USS class.
        /// </summary>
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement => e.Find<T>(name);
    }

    public class TemplateContainer : VisualElement { }

    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = "";
    }

    public class Label : TextElement { }

    public class Button : TextElement
    {
        public event Action clicked;
        internal void SimulateClick() => clicked?.Invoke();
    }

    public class VisualTreeAsset : Object
    {
        XElement m_uxml;

        public static VisualTreeAsset FromFile(string path)
        {
            VisualTreeAsset a = new VisualTreeAsset { m_uxml = XDocument.Load(path).Root };
            a.name = Path.GetFileNameWithoutExtension(path);
            return a;
        }

        public TemplateContainer CloneTree()
        {
            TemplateContainer c = new TemplateContainer { name = name };
            if (m_uxml != null) foreach (XElement x in m_uxml.Elements()) Build(c, x);
            return c;
        }

        static void Build(VisualElement parent, XElement x)
        {
            VisualElement e;
            switch (x.Name.LocalName)
            {
                // Style sheets and Template declarations are dropped here, so no USS rules or
                // template instances apply, unlike Unity.
                case "Style": case "Template": return;
                case "Button": e = new Button(); break;
                case "Label": e = new Label(); break;
                case "TextElement": e = new TextElement(); break;
                // Any other tag becomes a plain VisualElement here, whereas Unity builds the
                // control the tag names.
                default: e = new VisualElement(); break;
            }
            e.name = (string)x.Attribute("name") ?? "";
            if (e is TextElement t) t.text = (string)x.Attribute("text") ?? "";
            // Only the display property of the inline style is read. Unity applies every inline
            // declaration.
            foreach (string decl in ((string)x.Attribute("style") ?? "").Split(';'))
            {
                string[] kv = decl.Split(':');
                if (kv.Length == 2 && kv[0].Trim() == "display")
                    e.style.display = kv[1].Trim() == "none" ? DisplayStyle.None : DisplayStyle.Flex;
            }
            parent.Add(e);
            foreach (XElement child in x.Elements()) Build(e, child);
        }
    }

    public class UIDocument : MonoBehaviour
    {
        public VisualTreeAsset visualTreeAsset;
        VisualElement m_rootVisualElement;

        public VisualElement rootVisualElement
        {
            get
            {
                if (m_rootVisualElement == null)
                {
                    m_rootVisualElement = new VisualElement { name = "rootVisualElement" };
                    if (visualTreeAsset) m_rootVisualElement.Add(visualTreeAsset.CloneTree());
                }
                return m_rootVisualElement;
            }
        }
    }
}
