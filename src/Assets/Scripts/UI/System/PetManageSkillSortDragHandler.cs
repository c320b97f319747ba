/*
 * Lets a skill entry be dragged horizontally within its parent row to reorder it. While dragging,
 * the layout group is off and the item follows the pointer. When the item comes within half a
 * sibling's width of that sibling, the two swap sibling order and positions, and a
 * PetManageSkillSortChangeEvent sends both sibling indices to listeners. Releasing re-enables the
 * layout, which re-places entries by sibling order.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torvibex
{
    /// <summary>
    /// Both values are sibling indices within the row.
    /// </summary>
    public class PetManageSkillSortChangeEvent
    {
        public int PrevIndex;
        public int NextIndex;
    }
    
    [RequireComponent(typeof(RectTransform))]
    public class PetManageSkillSortDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Captured once in Start, so every drag compares against the siblings under that parent.
        /// </summary>
        private Transform originalParent;
        private int originalIndex;
        private Vector2 originalAnchoredPosition; // 记录原始显示位置
        private CanvasGroup canvasGroup;
        private LayoutGroup layoutGroup;
        private RectTransform rectTransform;

        void Start()
        {
            originalParent = transform.parent;
            layoutGroup = originalParent.GetComponent<LayoutGroup>();
            canvasGroup = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
            rectTransform = GetComponent<RectTransform>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            originalIndex = transform.GetSiblingIndex();
            originalAnchoredPosition = rectTransform.anchoredPosition; // 保存原始显示位置

            // With the layout off, positions set by hand are kept. Turning raycast blocking off
            // lets the pointer reach whatever lies under the dragged item.
            if (layoutGroup) layoutGroup.enabled = false;
            canvasGroup.blocksRaycasts = false;
            canvasGroup.alpha = 0.6f;
        }

        public void OnDrag(PointerEventData eventData)
        {
            transform.position = eventData.position;
            CheckPositionSwap();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            canvasGroup.blocksRaycasts = true;
            canvasGroup.alpha = 1f;
            if (layoutGroup) layoutGroup.enabled = true;
        }

        private void CheckPositionSwap()
        {
            for (int i = 0; i < originalParent.childCount; i++)
            {
                var child = originalParent.GetChild(i) as RectTransform;
                if (child == null || child == transform) continue;

                float dist = rectTransform.anchoredPosition.x - child.anchoredPosition.x;
                float currentWidth = child.rect.width;
                
                // Example: with 80-wide entries, a sibling whose x is within 40 units of the
                // dragged item's x is swapped. Only the first match per drag event is handled.
                if (Mathf.Abs(dist) < currentWidth * 0.5f)
                {
                    int targetIndex = child.GetSiblingIndex();
                    Vector2 targetPos = child.anchoredPosition;
                    
                    // 被交换的节点移到原始位置
                    child.SetSiblingIndex(originalIndex);
                    // The event is sent after the swapped sibling moves but before the dragged
                    // item does. Dragging from 0 onto 1 sends PrevIndex 1 and NextIndex 0.
                    child.anchoredPosition = originalAnchoredPosition;

                    TypeEventSystem.Global.Send(new PetManageSkillSortChangeEvent()
                    {
                        PrevIndex = targetIndex,
                        NextIndex = originalIndex,
                    });

                    // 拖拽的节点移到目标位置
                    transform.SetSiblingIndex(targetIndex);
                    rectTransform.anchoredPosition = targetPos;

                    // 更新记录的原始位置和索引
                    originalIndex = targetIndex;
                    // Keeping these current lets the item swap through several siblings in one
                    // drag.
                    originalAnchoredPosition = targetPos;
                    
                    // Only queues a rebuild; positions snap when OnEndDrag re-enables the layout.
                    LayoutRebuilder.MarkLayoutForRebuild(originalParent as RectTransform);
                    return;
                }
            }
        }
    }
}
