/*
 * Shows which page of a Page is current: Build makes one mark per page from the mark object, and
 * ShowPage gives the current page's mark the on sprite and the others the off sprite.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Page Indicator", 1352)]
    public class PageIndicator : MonoBehaviour
    {
        public Image mark;
        public Sprite onSprite;
        public Sprite offSprite;

        [HideInInspector]
        public IPage iPage;

        List<Image> marks = new List<Image>();

        public void Build(int totalPage)
        {
            foreach (Image m in marks)
            {
                Destroy(m.gameObject);
            }
            marks.Clear();

            mark.gameObject.SetActive(false);
            for (int i = 0; i < totalPage; i++)
            {
                Image m = Instantiate(mark, transform);
                m.gameObject.SetActive(true);
                marks.Add(m);
            }

            ShowPage(iPage.currentPage);
        }

        public void ShowPage(int page)
        {
            for (int i = 0; i < marks.Count; i++)
            {
                marks[i].sprite = i == page ? onSprite : offSprite;
            }
        }
    }
}
