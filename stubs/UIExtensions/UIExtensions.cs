// Stand-in for Unity UI Extensions, namespace UnityEngine.UI.Extensions: ScrollSnap (pages over a ScrollRect's content,
// page changes reported through onPageChange), TextPic (a Text), and the Gradient and NicerOutline mesh effects, which
// keep their colours (nothing is drawn here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollSnap : MonoBehaviour
    {
        public delegate void PageSnapChange(int page);

        public event PageSnapChange onPageChange;

        [SerializeField]
        private int m_ItemsVisibleAtOnce = 1;

        private int m_Page;
        private int m_Items = -1;

        /// <summary>The number of pages: one per item of the content, less those shown together on the last page.</summary>
        public int MaxPage
        {
            get { return Mathf.Max(ItemCount() - Mathf.Max(m_ItemsVisibleAtOnce, 1) + 1, 1); }
        }

        /// <summary>Shows the given page (scrolling the ScrollRect there) and reports it.</summary>
        public void ChangePage(int page)
        {
            int target = Mathf.Clamp(page, 0, MaxPage - 1);
            ScrollTo(target);
            if (target != m_Page)
            {
                m_Page = target;
                PageChanged();
            }
        }

        private int ItemCount()
        {
            ScrollRect scroll = GetComponent<ScrollRect>();
            RectTransform content = scroll != null ? scroll.content : null;
            if (content == null)
            {
                return 0;
            }
            int count = 0;
            foreach (Transform child in content)
            {
                if (child.gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }

        private void ScrollTo(int page)
        {
            ScrollRect scroll = GetComponent<ScrollRect>();
            if (scroll == null)
            {
                return;
            }
            float position = MaxPage > 1 ? (float)page / (MaxPage - 1) : 0f;
            if (scroll.vertical && !scroll.horizontal)
            {
                scroll.verticalNormalizedPosition = 1f - position;
            }
            else
            {
                scroll.horizontalNormalizedPosition = position;
            }
        }

        private void PageChanged()
        {
            if (onPageChange != null)
            {
                onPageChange(m_Page);
            }
        }

        /// <summary>When the content's items change, keeps the page inside the pages there are and reports it.</summary>
        private void Update()
        {
            int items = ItemCount();
            if (items == m_Items)
            {
                return;
            }
            m_Items = items;
            m_Page = Mathf.Clamp(m_Page, 0, MaxPage - 1);
            ScrollTo(m_Page);
            PageChanged();
        }
    }

    public class TextPic : Text
    {
    }

    public class Gradient : UIBehaviour
    {
        public Color vertex1 = Color.white;
        public Color vertex2 = Color.black;
    }

    public class NicerOutline : UIBehaviour
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }
    }
}
