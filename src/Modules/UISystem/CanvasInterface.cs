/*
 * Base class for UI panels: Show and Hide only set the show flag and call the OnChange hook, while
 * ShowInScreen and HideInScreen carry out the change. Showing sets the active state from show,
 * runs Initialize and OnInitialize, then plays the optional iTween show animation. Hiding plays
 * the hide animation first and sets the active state only when it completes. changing stays true
 * from the start of either call until its completion handler runs, and subclasses react through
 * the empty virtual hooks.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Modules.UISystem
{
	[Serializable]
    public abstract class CanvasInterface : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [HideInInspector]
        [SerializeField]
        public string ui_id;

        [SerializeField]
        [HideInInspector]
        public InitializeEvent OnInitialize = new InitializeEvent();

        [SerializeField]
        [HideInInspector]
        public int layer = 0;

        [HideInInspector]
        public bool show = false;

        [HideInInspector]
        public bool changing = false;

        [HideInInspector]
        public bool pointerInside = false;

        public abstract void Initialize();


        public void Hide()
        {
            show = false;

            OnChange();
        }

        public void Show()
        {
            show = true;

            OnChange();
        }

        public void ShowInScreen()
        {
            changing = true;

            gameObject.SetActive(show);
            Initialize();
            OnInitialize.Invoke();

            // Without an animation the completion handler runs at once, so changing is cleared
            // within the same call.
            ITweenAnimation showAnimation = ShowAnimation();
            if(showAnimation != null)
            {
                ProcessShowAnimation(showAnimation.itweenMethod, showAnimation.itweenHashTable);
            }
            else
            {
                _OnShowAnimationComplete();
            }
        }

        public void HideInScreen()
        {
            changing = true;

            // The object stays active through the hide animation; _OnHideAnimationComplete applies
            // show afterwards.
            ITweenAnimation hideAnimation = HideAnimation();
            if(hideAnimation != null)
            {
                ProcessHideAnimation(hideAnimation.itweenMethod, hideAnimation.itweenHashTable);
            }
            else
            {
                _OnHideAnimationComplete();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // pointerInside records hover before the parameterless hook runs, so overrides can
            // read it.
            pointerInside = true;
            OnPointerEnter();
        }
        
        public void OnPointerExit(PointerEventData eventData)
        {
            pointerInside = false;
            OnPointerExit();
        }

        private void ProcessShowAnimation(Action<GameObject, Hashtable> itweenMethod,
                                         Hashtable itweenHashTable)
        {
            // iTween calls the completion by method name on the animated object, so renaming the
            // private handlers breaks completion; any oncomplete already in the supplied table is
            // overwritten.
            itweenHashTable ["oncomplete"] = "_OnShowAnimationComplete";
            itweenMethod(gameObject, itweenHashTable);
        }
        
        private void ProcessHideAnimation(Action<GameObject, Hashtable> itweenMethod,
                                          Hashtable itweenHashTable)
        {
            itweenHashTable ["oncomplete"] = "_OnHideAnimationComplete";
            itweenMethod(gameObject, itweenHashTable);
        }

        private void _OnShowAnimationComplete()
        {
            changing = false;
            OnShowAnimationComplete();
        }

        private void _OnHideAnimationComplete()
        {
            gameObject.SetActive(show);
            changing = false;
            OnHideAnimationComplete();
        }

        /// <summary>
        /// Subclasses return an ITweenAnimation to animate; null means no animation.
        /// </summary>
        public virtual ITweenAnimation ShowAnimation()
        {
            return null;
        }

        public virtual ITweenAnimation HideAnimation()
        {
            return null;
        }

        public virtual void OnShowAnimationComplete()
        {
        }

        public virtual void OnHideAnimationComplete()
        {
        }

        public virtual void OnPointerEnter ()
        {
            
        }

        public virtual void OnPointerExit ()
        {
            
        }

        public virtual void OnChange()
        {
            
        }
    }
}
