/*
 * Lets a UI element be dragged: begin-drag and drag both move its RectTransform to the pointer
 * projected onto its plane, and ending the drag hides its "Image" child if active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

  public class DragMe : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
  {
      void Start()
      {
      }

      public void OnBeginDrag(PointerEventData eventData)
      {
          SetDraggedPosition(eventData);
      }
      public void OnDrag(PointerEventData eventData)
      {
          SetDraggedPosition(eventData);
      }
      public void OnEndDrag(PointerEventData eventData)
      {
          if (transform.Find("Image").gameObject.activeInHierarchy)
          {
              transform.Find("Image").gameObject.SetActive(false);
          }
      }
      private void SetDraggedPosition(PointerEventData eventData)
      {
          RectTransform rt = gameObject.GetComponent<RectTransform>();
          Vector3 globalMousePos;
          // The call returns false when the pointer ray misses the rectangle's plane; the position
          // is then left unchanged.
          if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out globalMousePos))
          {
              rt.position = globalMousePos;
          }
      }
  }
