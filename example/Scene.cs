// The host's part: builds the main scene and the prefabs as the Unity editor had wired them, and
// registers the placeholder of the SwapPieces mini game.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the objects and sets their references. A field set before Wire runs is kept, so the order
/// of steps decides which objects Wire creates.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        var camera = New("MainCamera", null).AddComponent<Camera>();
        var mainCanvas = New("MainCanvas", null).AddComponent<Canvas>();
        // The screen is 1024 x 768 with its origin at the bottom left; the canvas centre sits in the middle.
        ((RectTransform)mainCanvas.transform).anchoredPosition = new Vector2(512, 384);
        // Parent of the initiator and book holders, under MainCanvas.
        var states = New("StatesHolder", mainCanvas.transform).transform;

        // PageSwipe sits on the same object as ControlCenter.
        var controlCenter = New("ControlCenter", null).AddComponent<ControlCenter>();
        controlCenter.gameObject.AddComponent<PageSwipe>();
        controlCenter.MyCamera = camera;
        controlCenter.MainCanvas = mainCanvas;
        controlCenter.StatesHolder = states;
        controlCenter.InitiatorHolder = New("InitiatorHolder", states).transform;
        controlCenter.BookHolder = New("BookHolder", states).transform;

        // Outside MainCanvas, so the fade goes on while the mini game hides it.
        var overlayCanvas = New("OverlayCanvas", null);
        overlayCanvas.AddComponent<Canvas>();
        var overlay = New("OverlayManager", overlayCanvas.transform).AddComponent<OverlayManager>();
        overlay.ButtonAnimatorController = new RuntimeAnimatorController { name = "ButtonAnimator" };
        overlay.PopupAnimatorController = new RuntimeAnimatorController { name = "PopupAnimator" };
        overlay.Menu = New("Menu", overlay.transform).transform;
        overlay.MenuAnimator = overlay.Menu.gameObject.AddComponent<Animator>();
        // These buttons are set before Wire(overlay), so Wire keeps them. Fields left unset, such
        // as the PopupHolder that PopupUtil puts popups into, are created by Wire as children of
        // OverlayManager.
        overlay.BackButton = NewButton("BackButton", overlay.Menu);
        overlay.ReplayButton = NewButton("ReplayButton", overlay.Menu);
        overlay.SettingsButton = NewButton("SettingsButton", overlay.Menu);
        // Not fields, so Wire ignores them; AudioManager.Instance is looked up only on click,
        // after the AudioManager below exists.
        NewButton("SoundButton", overlay.Menu).onClick.AddListener(() => AudioManager.Instance.ToggleSound());
        NewButton("MusicButton", overlay.Menu).onClick.AddListener(() => AudioManager.Instance.ToggleMusic());
        overlay.Mask = New("Mask", overlay.transform).transform;
        overlay.MaskCanvasGroup = overlay.Mask.gameObject.AddComponent<CanvasGroup>();
        Wire(overlay);

        New("LanguageManager", null).AddComponent<LanguageManager>();

        var audio = New("AudioManager", null).AddComponent<AudioManager>();
        var player = Prefab("AudioPlayer");
        // The player prefab gets its own AudioSource, assigned to its field.
        player.AddComponent<AudioPlayer>().MyAudioSource = player.AddComponent<AudioSource>();
        audio.AudioPlayerPrefab = player;
        audio.PopupClip = Resources.Load<AudioClip>("Sound/popup");
        audio.TurnPageClip = Resources.Load<AudioClip>("Sound/turn_page");
        audio.WinClip = Resources.Load<AudioClip>("Sound/win");
        audio.ChooseClip1 = Resources.Load<AudioClip>("Sound/choose");
        audio.LastPage = Resources.Load<AudioClip>("Sound/last_page");

        var pool = New("PrefabPool", null).AddComponent<PrefabPool>();
        var book = Prefab("Book");
        // The book is sized to the 1024 x 768 screen.
        Size(book, 1024, 768);
        book.AddComponent<AudioSource>();
        var bookManager = book.AddComponent<BookManager>();
        book.AddComponent<NarrationManager>();
        // Three page slots under PageHolder, with the first-page holder beside PageHolder.
        bookManager.PageHolder = New("PageHolder", book.transform).transform;
        bookManager.PreviousPage = New("PreviousPage", bookManager.PageHolder).transform;
        bookManager.CurrentPage = New("CurrentPage", bookManager.PageHolder).transform;
        bookManager.NextPage = New("NextPage", bookManager.PageHolder).transform;
        bookManager.FirstPageHolder = New("FirstPageHolder", book.transform).transform;
        pool.Book = book;

        pool.Page = Script<PageLoader>("Page").gameObject;
        Size(pool.Page, 1024, 768);
        pool.Page.AddComponent<LayoutElement>();
        pool.PageText = Prefab("PageText");
        New("Text", pool.PageText.transform).AddComponent<Text>();
        pool.FirstPage = Script<FirstPageLoader>("FirstPage").gameObject;

        var lastPage = Prefab("LastPage");
        var lastPageLoader = lastPage.AddComponent<LastPageLoader>();
        lastPageLoader.CanvasGroup = lastPage.AddComponent<CanvasGroup>();
        // At alpha 0, Find skips the whole last page, so tap cannot reach its buttons until its
        // alpha is raised.
        lastPageLoader.CanvasGroup.alpha = 0;
        // The promo buttons are set before Wire so they keep the icon and text layout that
        // PromoButton builds.
        lastPageLoader.PromoLeft = PromoButton("PromoLeft", lastPage.transform);
        lastPageLoader.PromoMain = PromoButton("PromoMain", lastPage.transform);
        lastPageLoader.PromoRight = PromoButton("PromoRight", lastPage.transform);
        Wire(lastPageLoader);
        // Wire creates Email, its placeholder and the submit button as direct children of the last
        // page; these calls move them into place. SetParent with false keeps their local position.
        lastPageLoader.Email.transform.SetParent(lastPageLoader.EmailPanel, false);
        lastPageLoader.EmailPlaceholderText.transform.SetParent(lastPageLoader.Email.transform, false);
        lastPageLoader.EmailSubmitButton.transform.SetParent(lastPageLoader.EmailPanel, false);
        pool.LastPage = lastPage;

        pool.CFX = Prefab("CFX");
        var languageItem = Script<PopupLanguageItemLoader>("PopupLanguageItem");
        // Moving the Text under the button lets Host's label lookup find it as that button's
        // label.
        languageItem.MyText.transform.SetParent(languageItem.MyButton.transform, false);
        pool.PopupLanguageItem = languageItem.gameObject;
        pool.PopupSettings = Script<PopupSettingsLoader>("PopupSettings").gameObject;
        pool.PopupLanguage = Script<PopupLanguageLoader>("PopupLanguage").gameObject;
        pool.PopupMessage = Script<PopupMessageLoader>("PopupMessage").gameObject;
        pool.PopupShare = Script<PopupShareLoader>("PopupShare").gameObject;
        pool.PopupGameEnd = Script<PopupGameEndLoader>("PopupGameEnd").gameObject;

        // The mini game is not part of this code: its placeholder only ends the game as a win.
        Engine.RegisterScene("SwapPieces", () =>
        {
            // This builder runs when the scene is created from the registration, not during Build.
            var root = New("SwapPieces", null);
            var canvas = New("Canvas", root.transform).AddComponent<Canvas>();
            New("Camera", root.transform).AddComponent<Camera>();
            var win = NewButton("WinButton", canvas.transform);
            New("Text", win.transform).AddComponent<Text>().text = "Win";
            // A click opens the game-end popup through the pool.
            win.onClick.AddListener(() => PopupUtil.LoadPopupGameEnd());
        });
    }

    static GameObject New(string name, Transform parent)
    {
        var go = new GameObject(name);
        // SetParent with false keeps the local position, rotation and scale; a null parent leaves
        // the object at the root.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        // Objects made here are templates that scripts Instantiate, such as the popups that
        // PopupUtil opens.
        Engine.MakePrefab(go);
        return go;
    }

    static T Script<T>(string prefabName) where T : Component
    {
        // Wire runs after AddComponent so the script's unset fields get their children.
        return Wire(Prefab(prefabName).AddComponent<T>());
    }

    static void Size(GameObject go, float width, float height)
    {
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
    }

    /// <summary>Every Button carries a ButtonLoader, as in the app's prefabs.</summary>
    static Button NewButton(string name, Transform parent)
    {
        var button = New(name, parent).AddComponent<Button>();
        // ButtonLoader sits on the same object as the Button.
        button.gameObject.AddComponent<ButtonLoader>();
        return button;
    }

    /// <summary>A promo button: its first child is the icon Image, whose first child is the name Text.</summary>
    static Button PromoButton(string name, Transform parent)
    {
        // PromoButton adds the Image and Text that NewButton does not.
        var button = NewButton(name, parent);
        var icon = New("Image", button.transform).AddComponent<Image>();
        New("Text", icon.transform).AddComponent<Text>();
        return button;
    }

    /// <summary>
    /// Creates a child for each unset public component field, named after the field; a Text named
    /// after a Button field plus "Text" is that button's label. Scripts created so are wired too.
    /// </summary>
    static T Wire<T>(T script) where T : Component
    {
        // OrderBy on a bool puts false first and keeps the order otherwise, so Text fields come
        // after the Button fields they label. Example: EmailSubmitButton is created before
        // EmailSubmitButtonText.
        var fields = script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.FieldType == typeof(Text));
        foreach (var field in fields)
        {
            // Fields already set and fields whose type is not a Component, such as GameObject or
            // string, are skipped.
            if (field.GetValue(script) != null || !typeof(Component).IsAssignableFrom(field.FieldType)) continue;
            var parent = script.transform;
            // Dropping the four letters of "Text" gives the name of the matching button field:
            // EmailSubmitButtonText gives EmailSubmitButton.
            var button = field.Name.EndsWith("Text") ? script.GetType().GetField(field.Name.Substring(0, field.Name.Length - 4)) : null;
            // The label goes under the button only when that field holds a Button; otherwise it
            // goes under the script.
            if (button != null && button.GetValue(script) is Button) parent = ((Button)button.GetValue(script)).transform;
            // Button fields go through NewButton so they get a ButtonLoader too.
            var component = field.FieldType == typeof(Button) ? NewButton(field.Name, parent) : New(field.Name, parent).AddComponent(field.FieldType);
            field.SetValue(script, component);
            // Wiring recurses only into MonoBehaviours in the global namespace, the app's own
            // scripts, and not into UnityEngine types such as Text or Button.
            if (component is MonoBehaviour && component.GetType().Namespace == null) Wire(component);
        }
        return script;
    }
}
