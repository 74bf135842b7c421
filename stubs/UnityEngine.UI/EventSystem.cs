// Stand-in for Unity UI's EventSystem (not the engine): `current`, plus the stand-in-only Pointer that the host and tests drive.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>
        /// Stand-in only (not Unity API). Each call queues one pointer action; the next frame without
        /// a pending action plays it before Update: Input gets touch 0 at the position, GraphicRaycaster
        /// answers the target (or the cover over it), and the handlers of the target (or of its nearest parent that has
        /// one) are called; a click's handlers on the frame after, with the Ended touch.
        /// </summary>
        public static class Pointer
        {
            private static readonly Queue<Action> _actions = new Queue<Action>();
            private static readonly Dictionary<GameObject, GameObject> _covers = new Dictionary<GameObject, GameObject>();
            private static Action _followUp;
            private static GameObject _dragTarget;

            /// <summary>The UI object under the pointer this frame, or null.</summary>
            public static GameObject Target { get; private set; }

            /// <summary>True while queued actions wait for their frame.</summary>
            public static bool Busy
            {
                get { return _actions.Count > 0 || _followUp != null; }
            }

            /// <summary>
            /// The scene marks, as its layout would place it, that cover lies over area (null: the
            /// whole screen). While cover is active, the pointer on anything in area but outside
            /// cover hits cover.
            /// </summary>
            public static void Covers(GameObject cover, GameObject area)
            {
                _covers[cover] = area;
            }

            /// <summary>The active cover over target (null: a point on no UI object), or null.</summary>
            public static GameObject CoverOf(GameObject target)
            {
                foreach (KeyValuePair<GameObject, GameObject> cover in _covers)
                {
                    if (cover.Key != null && cover.Key.activeInHierarchy && !IsUnder(target, cover.Key) &&
                        (cover.Value == null || IsUnder(target, cover.Value)))
                    {
                        return cover.Key;
                    }
                }
                return null;
            }

            private static bool IsUnder(GameObject target, GameObject parent)
            {
                return target != null && target.transform.IsChildOf(parent.transform);
            }

            public static void Click(GameObject target)
            {
                _actions.Enqueue(() => PlayClick(target));
            }

            public static void BeginDrag(GameObject target, Vector2 screenPos)
            {
                _actions.Enqueue(() => PlayBeginDrag(target, screenPos));
            }

            public static void Drag(Vector2 screenPos)
            {
                _actions.Enqueue(() => PlayDrag(screenPos, TouchPhase.Moved));
            }

            public static void EndDrag(Vector2 screenPos)
            {
                _actions.Enqueue(() => PlayDrag(screenPos, TouchPhase.Ended));
            }

            // Called by the engine stand-in once a frame, before Update.
            private static void Step()
            {
                Target = null;
                Action next = _followUp;
                _followUp = null;
                if (next == null && _actions.Count > 0)
                {
                    next = _actions.Dequeue();
                }
                if (next != null)
                {
                    next();
                }
            }

            // Called by Engine.Reset.
            private static void Reset()
            {
                _actions.Clear();
                _covers.Clear();
                _followUp = null;
                _dragTarget = null;
                Target = null;
            }

            private static void PlayClick(GameObject target)
            {
                if (!IsLive(target, "click"))
                {
                    return;
                }
                target = CoverOf(target) ?? target;
                Vector3 p = target.transform.position;
                Vector2 pos = new Vector2(p.x, p.y);
                Press(target, pos, TouchPhase.Began);
                // As in Unity, the click goes out on release, over the object still under the pointer.
                _followUp = () =>
                {
                    bool live = target != null && target.activeInHierarchy;
                    Press(live ? target : null, pos, TouchPhase.Ended);
                    if (live)
                    {
                        Send<IPointerClickHandler>(target, h => h.OnPointerClick(NewData(pos)));
                    }
                };
            }

            private static void PlayBeginDrag(GameObject target, Vector2 pos)
            {
                if (!IsLive(target, "drag"))
                {
                    return;
                }
                _dragTarget = target;
                Press(target, pos, TouchPhase.Began);
                Send<IBeginDragHandler>(target, h => h.OnBeginDrag(NewData(pos)));
            }

            private static void PlayDrag(Vector2 pos, TouchPhase phase)
            {
                // Off its start the pointer is over no UI object the stand-in knows of.
                Press(null, pos, phase);
                if (_dragTarget == null)
                {
                    return;
                }
                if (phase == TouchPhase.Moved)
                {
                    Send<IDragHandler>(_dragTarget, h => h.OnDrag(NewData(pos)));
                }
                else
                {
                    GameObject dragged = _dragTarget;
                    _dragTarget = null;
                    Send<IEndDragHandler>(dragged, h => h.OnEndDrag(NewData(pos)));
                }
            }

            private static bool IsLive(GameObject target, string what)
            {
                if (target != null && target.activeInHierarchy)
                {
                    return true;
                }
                Engine.Report("Pointer: " + what + " on " + (target == null ? "nothing" : target.name) + " ignored (not active)");
                return false;
            }

            private static void Press(GameObject target, Vector2 pos, TouchPhase phase)
            {
                Target = target;
                Input.SetTouches(new Touch { position = pos, phase = phase });
            }

            private static PointerEventData NewData(Vector2 pos)
            {
                return new PointerEventData(current) { position = pos };
            }

            /// <summary>
            /// Calls every live handler of type T on the nearest object, from target up its parents,
            /// that has one, as Unity's ExecuteEvents does.
            /// </summary>
            private static void Send<T>(GameObject target, Action<T> call) where T : class
            {
                for (Transform t = target.transform; t != null; t = t.parent)
                {
                    var handlers = new List<T>();
                    foreach (Component c in t.GetComponents<Component>())
                    {
                        if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))
                        {
                            handlers.Add(c as T);
                        }
                    }
                    if (handlers.Count > 0)
                    {
                        foreach (T h in handlers)
                        {
                            try
                            {
                                call(h);
                            }
                            catch (Exception ex)
                            {
                                Engine.ReportException(h.GetType().Name + " (" + typeof(T).Name + ")", ex);
                            }
                        }
                        return;
                    }
                }
            }
        }
    }
}
