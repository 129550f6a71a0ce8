/*
 * Controls which registered screens are shown, keeping one current screen per layer number and a
 * dimming backdrop behind a chosen screen. Start gives each layer an empty slot, shows the screen
 * named by firstCanvasInterface and builds the hidden backdrop. Show, Change and Hide calls then
 * swap the occupant of a layer and call Show or Hide on the screens involved. Update polls every
 * registered screen each frame and calls ShowInScreen or HideInScreen wherever its active state
 * disagrees with its show flag, moving or hiding the backdrop when that screen requested it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Modules.UISystem
{
    [System.Serializable]
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Registry of every screen by id; every lookup by name goes through it, and the order of
        /// its Keys sets the order in which Update visits screens.
        /// </summary>
        [SerializeField]
        public CanvasInterfaces allInterfaces;

        /// <summary>
        /// Id of the screen shown by Start; it must be registered with a screen, since Start reads
        /// its layer without a null check.
        /// </summary>
        public string            firstCanvasInterface;
        /// <summary>
        /// Assigned in Start rather than Awake, so it is null for any code that reads it before
        /// this Start has run.
        /// </summary>
        public static UIManager  instance;
        /// <summary>
        /// Read once in Start to tint the backdrop Image; later changes do not reach the existing
        /// backdrop.
        /// </summary>
        public Color             backOutColor = Color.black;
        /// <summary>
        /// Holds the backdrop's RectTransform and the id of the screen it should sit behind.
        /// backRequesterID stays set until a later request replaces it.
        /// </summary>
        private BackOut          back;

        /// <summary>
        /// Maps a layer number to the screen that holds it, or to null when the layer is free. The
        /// indexer reads below throw for any layer that Start never seeded.
        /// </summary>
        private Dictionary <int, CanvasInterface> currentInterfaces =
            new Dictionary <int, CanvasInterface>();

        private void Start()
        {
            instance = this;

            // Seeds every distinct layer with a null slot so later lookups by layer find a key. A
            // key with no screen is passed over; a screen whose layer is not registered here
            // causes a missing-key error.
            foreach (var id in allInterfaces.Keys)
            {
                if (allInterfaces.GetValueByKey(id) == null ||
                    currentInterfaces.ContainsKey(allInterfaces.GetValueByKey(id).layer))
                    continue;
                currentInterfaces.Add(allInterfaces.GetValueByKey(id).layer, null);
            }

            // Precondition: firstCanvasInterface names a registered screen; otherwise c is null
            // and the next line throws.
            CanvasInterface c =
                allInterfaces.GetValueByKey(firstCanvasInterface);
            currentInterfaces[c.layer] = c;

            currentInterfaces[c.layer].Show();

            // The backdrop is a parentless Image kept inactive until AddBackOut places it behind
            // the requesting screen.
            GameObject      g = new GameObject("UI_System_bck");
            back = default(BackOut);
            back.rectTransform = g.AddComponent <RectTransform>();
            Image i = g.AddComponent <Image>();
            i.color = backOutColor;

            g.SetActive(false);
        }

        private void Update()
        {
            // A screen that is active but no longer marked show is hidden, and one that is
            // inactive but marked show is put on screen; either case is skipped while its changing
            // flag is set.
            foreach (var id in allInterfaces.Keys)
            {
                if (allInterfaces.GetValueByKey(id) != null &&
                    (allInterfaces.GetValueByKey(id).gameObject.activeInHierarchy &&
                     !allInterfaces.GetValueByKey(id).show && !allInterfaces.GetValueByKey(id).changing))
                {
                    CanvasInterface canvas = allInterfaces.GetValueByKey(id);
                    canvas.HideInScreen();
                    // Hiding the requesting screen also turns the backdrop off, but the stored
                    // requester id is kept, so showing that screen again brings the backdrop back.
                    if (canvas.ui_id == back.backRequesterID)
                    {
                        back.rectTransform.gameObject.SetActive(false);
                    }
                }

                if (allInterfaces.GetValueByKey(id) != null && !allInterfaces.GetValueByKey(id).gameObject.activeInHierarchy &&
                    (allInterfaces.GetValueByKey(id).show && !allInterfaces.GetValueByKey(id).changing))
                {
                    CanvasInterface canvas = allInterfaces.GetValueByKey(id);
                    canvas.ShowInScreen();
                    if (canvas.ui_id == back.backRequesterID)
                        AddBackOut(canvas.transform);
                }
            }
        }

        /// <summary>
        /// This overload goes through ShowUI, not the two-argument ShowSubUI, so it uses ShowUI's
        /// layer handling and return value.
        /// </summary>
        public T ShowSubUI <T>(string popUpName) where T : SubCanvasInterface
        {
            return ShowUI <T>(popUpName, false);
        }

        public T ShowSubUI <T>(string popUpName, bool withBlackOut)
                where T : SubCanvasInterface
        {
            // The cast throws InvalidCastException when the named screen is not a
            // SubCanvasInterface; an unknown name gives null, and the layer read below then
            // throws.
            var subCanvasInterface = (SubCanvasInterface) allInterfaces.GetValueByKey(popUpName);
            // When the layer already holds a screen, the switch is done through
            // ChangeToSubInterface and the caller gets null instead of the screen.
            if (currentInterfaces[subCanvasInterface.layer] != null &&
                currentInterfaces[subCanvasInterface.layer].layer == allInterfaces.GetValueByKey(popUpName).layer)
            {
                Debug.LogWarning("Showing different PopUps in a same layer, use ChangeToSubInterface() instead");
                ChangeToSubInterface <T>(popUpName);
                return null;
            }

            if (currentInterfaces[subCanvasInterface.layer] != null &&
                currentInterfaces[subCanvasInterface.layer].show)
            {
                Debug.LogError("Showing PopUp on top on another in the same layer, use ChangeToSubInterface() instead");
                return null;
            }

            // The new screen takes the free layer. With withBlackOut the backdrop is bound to it
            // and appears when Update next puts it on screen.
            currentInterfaces[subCanvasInterface.layer] = subCanvasInterface;
            currentInterfaces[subCanvasInterface.layer].Show();

            if (withBlackOut)
            {
                back.backRequesterID = subCanvasInterface.ui_id;
            }

            return (T) subCanvasInterface;
        }

        public T ChangeToSubInterface <T>(string popUpName) where T : SubCanvasInterface
        {
            // Precondition: the layer already holds a screen, because its layer is read without a
            // null check. The backdrop request is left as it was.
            var subCanvasInterface = (SubCanvasInterface) allInterfaces.GetValueByKey(popUpName);
            if (currentInterfaces[subCanvasInterface.layer].layer != allInterfaces.GetValueByKey(popUpName).layer)
            {
                Debug.LogError("Changing differentLayers, use ShowSubUI() instead");
                return null;
            }

            currentInterfaces[subCanvasInterface.layer].Hide();
            currentInterfaces[subCanvasInterface.layer] = subCanvasInterface;

            currentInterfaces[subCanvasInterface.layer].Show();

            return (T) subCanvasInterface;
        }

        public T ShowUI <T>(string popUpName) where T : CanvasInterface
        {
            return ShowUI <T>(popUpName, false);
        }

        public T ShowUI <T>(string popUpName, bool withBackOut) where T : CanvasInterface
        {
            var canvasInterface = allInterfaces.GetValueByKey(popUpName);
            // An occupied layer is switched through ChangeToUI, and that result is returned, so
            // the caller still gets the new screen typed as T.
            if (currentInterfaces[canvasInterface.layer] != null &&
                currentInterfaces[canvasInterface.layer].layer == allInterfaces.GetValueByKey(popUpName).layer)
            {
                Debug.LogWarning("Showing different PopUps in a same layer, use ChangeToUI() instead");
                return ChangeToUI <T>(popUpName);
            }

            if (currentInterfaces[canvasInterface.layer] != null &&
                currentInterfaces[canvasInterface.layer].show)
            {
                Debug.LogError("Showing PopUp on top on another in the same layer, use ChangeToUI() instead");
                return null;
            }

            // Example: with layer 2 free, ShowUI<T>("a", true) stores "a" in slot 2, calls its
            // Show and records "a" as the backdrop requester; Update later places the backdrop
            // behind it.
            currentInterfaces[canvasInterface.layer] = canvasInterface;
            currentInterfaces[canvasInterface.layer].Show();


            if (withBackOut)
            {
                back.backRequesterID = canvasInterface.ui_id;
            }

            // The cast throws InvalidCastException if the registered screen is not a T.
            return (T) canvasInterface;
        }

        public void HideUI(string popUpName)
        {
            // The name only selects a layer: whatever screen holds that layer is hidden and its
            // slot freed, which may not be the screen that was named.
            var canvasInterface = allInterfaces.GetValueByKey(popUpName);

            if (currentInterfaces[canvasInterface.layer] == null)
            {
                Debug.LogError("Hiding null PopUp?");
                return;
            }

            if (currentInterfaces[canvasInterface.layer] != null &&
                !currentInterfaces[canvasInterface.layer].show)
            {
                Debug.LogError("Hiding a hidden PopUp");
                return;
            }

            currentInterfaces[canvasInterface.layer].Hide();
            // Freeing the slot lets the next ShowUI on this layer take the direct path instead of
            // switching.
            currentInterfaces[canvasInterface.layer] = null;
        }

        public T ChangeToUI <T>(string interfaceName) where T : CanvasInterface
        {
            var canvasInterface = allInterfaces.GetValueByKey(interfaceName);
            // The occupant's layer is read without a null check, so the layer must already hold a
            // screen.
            if (currentInterfaces[canvasInterface.layer].layer !=
                allInterfaces.GetValueByKey(interfaceName).layer)
            {
                Debug.LogError("Changing differentLayers, use ShowUI() instead");
                return null;
            }

            // Switching to the screen that already holds the layer calls Hide and then Show on the
            // same object.
            currentInterfaces[canvasInterface.layer].Hide();
            currentInterfaces[canvasInterface.layer] = canvasInterface;

            currentInterfaces[canvasInterface.layer].Show();

            return (T) canvasInterface;
        }

        private void AddBackOut(Transform t)
        {
            back.rectTransform.gameObject.SetActive(true);
            // The backdrop shares the screen's parent and takes its sibling index, which pushes
            // the screen up by one so it draws on top. For example, a screen at index 3 puts the
            // backdrop at 3 and the screen moves to 4; a backdrop already before the screen takes
            // the index just below it, as moving it down shifts the screen down by one. It is
            // skipped when the backdrop already sits directly before the screen.
            back.rectTransform.SetParent(t.parent);
            if (t.GetSiblingIndex() - 1 != back.rectTransform.GetSiblingIndex())

                back.rectTransform.SetSiblingIndex(t.GetSiblingIndex() -
                    (back.rectTransform.GetSiblingIndex() < t.GetSiblingIndex() ? 1 : 0));
            // SetParent keeps the world transform by default, so position and scale are reset
            // here. Zero-to-one anchors with zero offset and sizeDelta stretch the backdrop over
            // the parent's whole rect.
            back.rectTransform.localPosition   = Vector3.zero;
            back.rectTransform.localScale      = Vector3.one;
            back.rectTransform.anchorMin       = Vector2.zero;
            back.rectTransform.anchorMax       = Vector2.one;
            back.rectTransform.anchoredPosition = Vector2.zero;
            back.rectTransform.sizeDelta        = Vector2.zero;
            back.rectTransform.pivot            = new Vector2(0.5f, 0.5f);
        }
    }
}
