/*
 * Wires pointer events on this object's Image so one story card slot can be tapped. A pointer down
 * is forwarded to the shared flick controller and marks a press as begun. A following click
 * reports the slot id to the StoryCardIcon only if that press is still marked. CancelClick clears
 * the mark, so a press that turned into a drag does not also select the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI.Home
{
    public class StoryCardButton : MonoBehaviour
    {
        StoryCardIcon storycardIcon;
        int id;
        /// <summary>
        /// True from pointer down until the next click or CancelClick; a click only counts while it
        /// is set.
        /// </summary>
        bool began;


        public void Setup(StoryCardIcon storycardIcon, int id)
        {
            this.storycardIcon = storycardIcon;
            this.id = id;

            var img = GetComponent<Image>();
            // The Image must be a raycast target, or the EventTrigger never receives pointer
            // events.
            img.raycastTarget = true;

            var et = GetComponent<EventTrigger>();
            if (et == null)
            {
                et = gameObject.AddComponent<EventTrigger>();
            }

            var entryClick = new EventTrigger.Entry();
            entryClick.eventID = EventTriggerType.PointerClick;
            entryClick.callback.AddListener(OnPointerClick);
            et.triggers.Add(entryClick);

            var entryDown = new EventTrigger.Entry();
            entryDown.eventID = EventTriggerType.PointerDown;
            entryDown.callback.AddListener(OnPointerDown);
            et.triggers.Add(entryDown);
        }

        public void OnPointerClick(BaseEventData eventData)
        {
            if (began)
            {
                storycardIcon.OnClicked(id);
            }

            began = false;
        }

        public void OnPointerDown(BaseEventData eventData)
        {
            // Forwarded so a swipe that starts on a slot still drives page flicking.
            FlickCtl flickCtl = StoryCardWindow.FlickCtl;
            if (flickCtl != null)
                flickCtl.OnPointerDown(eventData);

            began = true;
        }

        public void CancelClick()
        {
            began = false;
        }
    }
}
