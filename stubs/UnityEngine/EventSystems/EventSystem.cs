// Stand-in for UnityEngine.EventSystems.EventSystem (Unity's UI module): the current selection and drag threshold; with no renderer, raycasts hit nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(system => system == null);
                return _systems.Count > 0 ? _systems[0] : null;
            }
        }

        public int pixelDragThreshold = 10;

        [System.NonSerialized] private GameObject _currentSelected;

        public GameObject currentSelectedGameObject
        {
            get { return _currentSelected; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _systems.Add(this);
        }

        protected override void OnDisable()
        {
            _systems.Remove(this);
            base.OnDisable();
        }

        // Sends OnDeselect to the handlers on the old selection and OnSelect to those on the new one.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == _currentSelected)
                return;

            var eventData = new BaseEventData(this);
            var previous = _currentSelected;
            _currentSelected = selected;

            if (previous != null)
            {
                // Every handler on the object is called, even one on a disabled component. Unity's
                // ExecuteEvents skips behaviours that are not active and enabled.
                foreach (var handler in previous.GetComponents<IDeselectHandler>())
                    handler.OnDeselect(eventData);
            }

            if (selected != null)
            {
                foreach (var handler in selected.GetComponents<ISelectHandler>())
                    handler.OnSelect(eventData);
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }
}
