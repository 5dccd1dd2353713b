/*
 * Builds each scene of the example game from code when EngineHost loads it by name. RegisterAll
 * ties each scene name to a Build method, and each method creates GameObjects, adds components and
 * wires buttons to them. Screen supplies the parts every screen shares. Wire and Log attach a
 * component, and its click or log settings, to a button made by Btn. Script stores the ordered
 * actions the screen's SceneScript runs. The login builder also creates, once, the objects kept
 * across scene loads, and it reads the static run settings that Game sets before RegisterAll.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's scene files would hold (scene files are not written here). Art is
/// a blank placeholder: clips and animations that only have a length, blank sprites and textures.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Scene names used by Game and by the menu and puzzle builders. The chapter scenes are named
    /// only in RegisterAll, in BuildKept's chapters and in the scripts' next-scene steps.
    /// </summary>
    public const string Login = "0.01_LOGIN", Menu = "0.05_MENU", Puzzle = "0.06_PUZZLE";

    /// <summary>Settings of the run, read by the login scene's builder.</summary>
    public static string BackendAddress;
    /// <summary>
    /// A non-null AutoUser replaces the login form with an AutoLogger; AutoChapter and AutoVariant
    /// may stay null.
    /// </summary>
    public static string AutoUser, AutoChapter, AutoVariant;

    public static void RegisterAll()
    {
        // Every name must be registered before it is loaded. Chapter 1 starts at 1.01_INTRO and
        // chapter 2 at 2.01_ANIM, as BuildKept sets, and each scene's script names the scene that
        // follows it.
        EngineHost.RegisterScene(Login, BuildLogin);
        EngineHost.RegisterScene(Menu, BuildMenu);
        EngineHost.RegisterScene(Puzzle, BuildPuzzle);
        EngineHost.RegisterScene("1.01_INTRO", BuildIntro);
        EngineHost.RegisterScene("1.02_QUIZ", BuildQuiz);
        EngineHost.RegisterScene("1.03_MOOD", BuildMood);
        EngineHost.RegisterScene("2.01_ANIM", BuildAnim);
        EngineHost.RegisterScene("2.02_MULTI", BuildMulti);
    }

    // ===== building blocks

    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // Every object gets a RectTransform, so Show prints its scale and position when they
        // differ from the defaults.
        go.AddComponent<RectTransform>();
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
        }
        // Made active or inactive only after parenting. An inactive object stays out of
        // GameObject.Find and out of Show until it is activated.
        go.SetActive(active);
        return go;
    }

    /// <summary>A usable button whose click calls onClick, as the scene wires a Button's On Click.</summary>
    public static GameObject Btn(string name, GameObject parent, string label, Action onClick = null, bool active = true)
    {
        var go = Obj(name, parent, active);
        // The Image is the button's graphic. The label is a child named Text, so Show lists it
        // under the button.
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null)
        {
            // Wraps the plain Action as a listener. A null onClick leaves the button without one,
            // so Wire can add the click target later.
            button.onClick.AddListener(() => onClick());
        }
        Text(go, label);
        return go;
    }

    public static TextMeshProUGUI Text(GameObject parent, string text, string name = "Text")
    {
        var t = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static T Log<T>(GameObject go, CalvinorLogActionType log, string type, string info = "") where T : CalvinorLogAction
    {
        // Adds a log component of type T and fills its three fields. T allows a subclass, such as
        // the chapter-2 Next button's CalvinorLog2ActionAnim, which has further fields set by its
        // caller.
        var l = go.AddComponent<T>();
        l.Log = log;
        l.ActionType = type;
        l.ActionInfo = info;
        return l;
    }

    static ScriptActionConfig A(ScriptActionEnum action, GameObject target = null, string metadata = "{}")
    {
        // A short form for one script step. Metadata is a JSON object, empty by default, but the
        // SANextScene and SAEndChapter steps below pass a bare scene name in it instead.
        return new ScriptActionConfig { action = action, Target = target, Metadata = metadata };
    }

    public static Sprite BlankSprite(int size = 8)
    {
        // The texture is transparent inside with a one-pixel black border. For size 8 that is 28
        // border pixels and 36 clear ones. Apply uploads the SetPixel changes before the sprite is
        // made around the centre pivot.
        var tex = new Texture2D(size, size);
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                bool border = x == 0 || y == 0 || x == size - 1 || y == size - 1;
                tex.SetPixel(x, y, border ? Color.black : new Color(0, 0, 0, 0));
            }
        }
        tex.Apply();
        return Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
    }

    public static AudioClip Clip(string name, float seconds)
    {
        // Uses 1000 samples a second in one channel, so the sample count is the length in
        // milliseconds. For example, Clip("intro", 2) has 2000 samples and lasts 2 seconds. No
        // sample data is written.
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    static string Srt(params string[] lines)
    {
        // One block a line, one second each.
        string srt = "";
        for (int i = 0; i < lines.Length; i++)
        {
            // For two lines this gives "1", "00:00:00,000 --> 00:00:01,000", the first line and a
            // blank line, then "2", "00:00:01,000 --> 00:00:02,000", the second line and a blank
            // line. The second is written as one digit after "00:00:0".
            srt += (i + 1) + "\n00:00:0" + i + ",000 --> 00:00:0" + (i + 1) + ",000\n" + lines[i] + "\n\n";
        }
        return srt;
    }

    /// <summary>What every screen holds: the screen, the fade's black image, subtitles, blur and Close/Back.</summary>
    static GameObject Screen(string screenName, bool chapter)
    {
        // The canvas is the screen's root. CalvinorScreen sits on it with an empty ScreenVariants
        // list, which Variants fills for the intro screen.
        var canvas = Obj("Canvas");
        canvas.AddComponent<RootScaler>();
        var screen = canvas.AddComponent<CalvinorScreen>();
        screen.ScreenName = screenName;
        screen.ScreenVariants = new List<CalvinorScreenVariant>();
        var subtitles = Obj("Subtitles", canvas);
        subtitles.tag = "Subtitles";
        Text(subtitles, "", "Subtitles Text Holder");
        // Starts inactive. BuildAnim finds this object by the name "Blur Image", so that name must
        // stay as it is.
        var blur = Obj("Blur Image", canvas, false);
        blur.AddComponent<Image>();
        blur.AddComponent<CalvinorBlurImage>();
        var subs = Btn("SubtitlesButton", canvas, "");
        Wire<CalvinorSubtitlesButton>(subs, b => b.Clicked);
        Log<CalvinorLogAction>(subs, CalvinorLogActionType.SUBTITLES, "SUBTITLES TOGGLE");
        // Close and Back exist only on chapter screens; the login, menu and puzzle screens get
        // neither.
        if (chapter)
        {
            Wire<CalvinorCloseButton>(Btn("Close", canvas, "Close"), b => b.Clicked);
            var back = Btn("Back", canvas, "Back");
            Wire<CalvinorBackButton>(back, b => b.Clicked);
            Log<CalvinorLogAction>(back, CalvinorLogActionType.BACK, "BACK");
        }
        // Black is added last, so it is the canvas's last child so far and draws above the earlier
        // children. Its SceneSwitcherController sits on the fade image.
        var black = Obj("Black", canvas);
        black.AddComponent<Image>().color = Color.black;
        black.AddComponent<SceneSwitcherController>();
        return canvas;
    }

    /// <summary>Adds component T to a button object and points the button's click at it.</summary>
    static T Wire<T>(GameObject go, Func<T, Action> clicked) where T : Component
    {
        // clicked picks which method of the new component the click calls, for example b =>
        // b.Clicked or b => b.Restart. The delegate is read once here and then called by the
        // listener. The object must already have a Button, as Btn gives it.
        var c = go.AddComponent<T>();
        var action = clicked(c);
        go.GetComponent<Button>().onClick.AddListener(() => action());
        return c;
    }

    static GameObject Next(GameObject canvas, bool active = true)
    {
        // Every Next button carries a NEXT log. Passing active as false builds it hidden, as
        // BuildMulti does before giving it to QuizMultiController.
        var next = Btn("Next", canvas, "Next", null, active);
        Wire<CalvinorNextButton>(next, b => b.Clicked);
        Log<CalvinorLogAction>(next, CalvinorLogActionType.NEXT, "NEXT");
        return next;
    }

    static SceneScript Script(GameObject canvas, params ScriptActionConfig[] actions)
    {
        var script = Obj("SceneScript", canvas).AddComponent<SceneScript>();
        // The array order is the script's order. Positions matter because SAIfGoto names a target
        // by actionIndex.
        script.script = actions;
        return script;
    }

    static AudioTracks Tracks(GameObject canvas, params (AudioClip clip, string srt)[] tracks)
    {
        var holder = Obj("AudioTracks", canvas);
        var audioTracks = holder.AddComponent<AudioTracks>();
        // Tracks and Subtitles are parallel arrays: index i in both belongs to the same track.
        // Each subtitle component lives on its own child, named Track0, Track1 and so on.
        audioTracks.Tracks = new AudioClip[tracks.Length];
        audioTracks.Subtitles = new SubtitlesAudio[tracks.Length];
        for (int i = 0; i < tracks.Length; i++)
        {
            audioTracks.Tracks[i] = tracks[i].clip;
            audioTracks.Subtitles[i] = Obj("Track" + i, holder).AddComponent<SubtitlesAudio>();
            audioTracks.Subtitles[i].SubtitlesSubrip = tracks[i].srt;
        }
        return audioTracks;
    }

    // ===== the objects kept across scenes

    static void BuildKept()
    {
        // Runs on every login-scene load but builds only once. The kept objects outlive loads, so
        // a later visit finds the backend and stops.
        if (UnityEngine.Object.FindObjectOfType<CalvinorBackend>() != null)
        {
            return;
        }
        var backend = new GameObject("CalvinorBackend").AddComponent<CalvinorBackend>();
        backend.Config = ScriptableObject.CreateInstance<CalvinorBackendSO>();
        // Without a --backend address the backend is standalone. With one, that address replaces
        // the config's.
        backend.Standalone = BackendAddress == null;
        if (BackendAddress != null)
        {
            backend.Config.BackendAddress = BackendAddress;
        }
        new GameObject("CalvinorController").AddComponent<CalvinorController>();

        var chapters = ScriptableObject.CreateInstance<CalvinorChaptersSO>();
        // Index 0 starts at 1.01_INTRO and index 1 at 2.01_ANIM. Chapter gives both chapters the
        // variants a and b.
        chapters.Chapters = new[] { Chapter("Chapter1", "CH1", 0, "1.01_INTRO"), Chapter("Chapter2", "CH2", 1, "2.01_ANIM") };
        new GameObject("CalvinorChapters").AddComponent<CalvinorChaptersConfig>().Config = chapters;
        new GameObject("CalvinorFade").AddComponent<CalvinorFadeConfig>().Config = ScriptableObject.CreateInstance<CalvinorFadeConfigSO>();
        new GameObject("CalvinorBlur").AddComponent<CalvinorBlurConfig>().Config = ScriptableObject.CreateInstance<CalvinorBlurConfigSO>();
        foreach (var go in new[] { "CalvinorBackend", "CalvinorController", "CalvinorChapters", "CalvinorFade", "CalvinorBlur" })
        {
            // Each object is looked up by name, so each one above must keep the name it was
            // created with.
            UnityEngine.Object.DontDestroyOnLoad(GameObject.Find(go));
        }
    }

    static CalvinorChapterSO Chapter(string asset, string name, int index, string startScene)
    {
        var chapter = ScriptableObject.CreateInstance<CalvinorChapterSO>();
        // asset sets the Unity object's name, which is separate from ChapterName; for example,
        // Chapter1 has the ChapterName CH1.
        chapter.name = asset;
        chapter.ChapterName = name;
        chapter.ChpaterIndex = index;
        chapter.ChapterStartSceneName = startScene;
        chapter.Variants = new[] { "a", "b" };
        return chapter;
    }

    // ===== 0.01_LOGIN

    static void BuildLogin()
    {
        // BuildKept runs first, so the backend object exists both for the AutoLogger below and for
        // the login form.
        BuildKept();
        var canvas = Screen(Login, false);
        if (AutoUser != null)
        {
            // On the backend's object, which is kept across loads, so it sees the menu's chapter buttons.
            var auto = GameObject.Find("CalvinorBackend").AddComponent<AutoLogger>();
            auto.user = AutoUser;
            auto.startChapter = AutoChapter;
            auto.variant = AutoVariant;
            // With auto-login the scene has no form; only the shared screen parts are built.
            return;
        }
        var login = Obj("LoginController", canvas).AddComponent<LoginController>();
        // The console's "type User NAME" and "type Password WORD" commands address these fields by
        // their object names.
        login.UserName = Obj("User", canvas).AddComponent<TMP_InputField>();
        login.Password = Obj("Password", canvas).AddComponent<TMP_InputField>();
        Wire<CalvinorLoginButton>(Btn("Login", canvas, "Log in"), b => b.Clicked);
        // Both buttons use the same component type and differ only in which method the click
        // calls.
        Wire<CalvinorLoginButton>(Btn("LoginRestart", canvas, "Log in and restart"), b => b.Restart);
    }

    // ===== 0.05_MENU

    static void BuildMenu()
    {
        var canvas = Screen(Menu, false);
        var loading = Obj("Loading", canvas).AddComponent<UI.LoadingStateWaitingWindow>();
        // The window starts hidden under Loading, and LoadingStateWaitingWindow receives it
        // through its Window field.
        loading.Window = Obj("Window", loading.gameObject, false);
        Text(loading.Window, "Loading...");

        var chapters = Obj("Chapters", canvas);
        chapters.tag = "ChapterController";
        chapters.AddComponent<ChapterButtonsController>();
        // Two chapter buttons, matching BuildKept's two chapters. Button i carries ChapterIndex i,
        // so Chapter1 is index 0.
        for (int i = 0; i < 2; i++)
        {
            var go = Btn("Chapter" + (i + 1), chapters, "Chapter " + (i + 1));
            Wire<CalvinorChapterButton>(go, b => b.Clicked).ChapterIndex = i;
            Log<CalvinorLogAction>(go, CalvinorLogActionType.GENERIC, "CHAPTER SELECTED", "chapter " + (i + 1));
            // A hidden Outline, then CalvinorState.CHAPTER_PUZZLE_PIECES piece images. The sprites
            // are named "empty" and "piece" so that Show's [picture ...] tells the two apart.
            Obj("Outline", go, false).AddComponent<Image>();
            var pieces = Obj("Pieces", go).AddComponent<CalvinorPuzzlePieces>();
            pieces.emptyPuzzlePiece = BlankSprite();
            pieces.emptyPuzzlePiece.name = "empty";
            pieces.puzzlePieces = new Image[CalvinorState.CHAPTER_PUZZLE_PIECES];
            for (int p = 0; p < pieces.puzzlePieces.Length; p++)
            {
                pieces.puzzlePieces[p] = Obj("Piece" + p, pieces.gameObject).AddComponent<Image>();
                pieces.puzzlePieces[p].sprite = BlankSprite();
                pieces.puzzlePieces[p].sprite.name = "piece";
            }
        }
        Next(canvas);

        var puzzle = Btn("PuzzleButton", canvas, "Puzzle");
        Wire<CalvinorPuzzleButton>(puzzle, b => b.Clicked).PuzzleSceneToStart = Puzzle;
        Log<CalvinorLogAction>(puzzle, CalvinorLogActionType.GENERIC, "PUZZLE", "puzzle opened");

        var reset = Btn("Reset", canvas, "Reset profile");
        Wire<CalvinorResetButton>(reset, b => b.Clicked);
        Log<CalvinorLogAction>(reset, CalvinorLogActionType.GENERIC, "RESET PROFILE");
        var dialogs = Obj("Dialogs", canvas).AddComponent<Dialogs>();
        dialogs.Dialog = Obj("Dialog", dialogs.gameObject, false);
        dialogs.Text = Text(dialogs.Dialog, "");
        // Yes calls Dialogs.YesClicked through Btn's listener, and No goes through a
        // DialogNoButton. The true argument is needed because Dialog starts inactive, and a plain
        // lookup would skip its inactive label children.
        dialogs.YesText = Btn("Yes", dialogs.Dialog, "", dialogs.YesClicked).GetComponentInChildren<TextMeshProUGUI>(true);
        dialogs.NoText = Wire<DialogNoButton>(Btn("No", dialogs.Dialog, ""), b => b.Clicked).GetComponentInChildren<TextMeshProUGUI>(true);

        var drag = Obj("Draggable", canvas);
        drag.AddComponent<Image>();
        // This is the target of the console's drag command.
        drag.AddComponent<KeyboardDragHandler>();

        // The menu waits for a chapter button, then for Next, then starts the chosen chapter.
        Script(canvas,
            A(ScriptActionEnum.SAWaitChapterSelected),
            A(ScriptActionEnum.SAWaitNext),
            A(ScriptActionEnum.SAStartChapter));
    }

    // ===== 0.06_PUZZLE

    static void BuildPuzzle()
    {
        var canvas = Screen(Puzzle, false);
        var gathered = Obj("Puzzle", canvas).AddComponent<PuzzleGathered>();
        // Holds twice one chapter's piece count, covering the two chapters, and each piece gets
        // its own 16-pixel blank sprite. Because PuzzleGathered is on their parent, Show prints a
        // [filled N%] for each piece.
        gathered.Pieces = new Image[2 * CalvinorState.CHAPTER_PUZZLE_PIECES];
        for (int i = 0; i < gathered.Pieces.Length; i++)
        {
            gathered.Pieces[i] = Obj("Piece" + i, gathered.gameObject).AddComponent<Image>();
            gathered.Pieces[i].sprite = BlankSprite(16);
        }
        var back = Btn("Menu", canvas, "Menu");
        var switching = back.AddComponent<SceneSwitching>();
        // The click path runs Button, then CalvinorGenericButton.Clicked, then this new OnClick
        // event, which calls SceneSwitching.SwitchToScene(Menu).
        Wire<CalvinorGenericButton>(back, b => b.Clicked).OnClick = new UnityEngine.Events.UnityEvent();
        back.GetComponent<CalvinorGenericButton>().OnClick.AddListener(() => switching.SwitchToScene(Menu));
        Log<CalvinorLogAction>(back, CalvinorLogActionType.GENERIC, "MENU", "back to menu");
    }

    // ===== chapter 1

    static void BuildIntro()
    {
        var canvas = Screen("1.01_INTRO", true);
        // One 2-second track with two one-second subtitle lines.
        Tracks(canvas, (Clip("intro", 2), Srt("Welcome to chapter one.", "Listen carefully.")));
        var voice = Obj("Voice", canvas);
        voice.AddComponent<AudioSource>();
        // Picture and Secret start hidden and are shown only by script steps.
        var picture = Obj("Picture", canvas, false);
        picture.AddComponent<Image>();
        var secret = Obj("Secret", canvas, false);
        Text(secret, "Shown only when IntroSeen is not set");
        Variants(canvas);
        Next(canvas);
        var repeat = Btn("Repeat", canvas, "Repeat");
        Wire<CalvinorRepeatButton>(repeat, b => b.Clicked);
        Log<CalvinorLogAction>(repeat, CalvinorLogActionType.GENERIC, "REPEAT", "repeat intro");
        // Counting from zero, the steps are: 0 show picture, 1 repeat point, 2 play, 3 wait for
        // the sound, 4 log, 5 wait for Next, 6 set IntroSeen, 7 the conditional jump, 8 show
        // Secret, 9 the 200 ms wait, 10 hide picture and 11 next scene. So actionIndex 9 points
        // past showing Secret.
        Script(canvas,
            A(ScriptActionEnum.SAShow, picture, "{\"FadeIn\":true,\"WaitForTween\":true}"),
            A(ScriptActionEnum.SARepeatPoint),
            A(ScriptActionEnum.SAPlaySound, voice, "{\"ClipIndex\":0}"),
            A(ScriptActionEnum.SAWaitSoundFinish, voice),
            A(ScriptActionEnum.SALogAction, null, "{\"ActionType\":\"INTRO\",\"ActionInfo\":\"intro heard\"}"),
            A(ScriptActionEnum.SAWaitNext),
            A(ScriptActionEnum.SASetState, null, "{\"key\":\"IntroSeen\",\"value\":\"yes\"}"),
            A(ScriptActionEnum.SAIfGoto, null, "{\"key\":\"IntroSeen\",\"value\":\"yes\",\"actionIndex\":9}"),
            A(ScriptActionEnum.SAShow, secret, "{\"FadeIn\":false}"),
            A(ScriptActionEnum.SAWaitTimeMS, null, "{\"time\":200}"),
            A(ScriptActionEnum.SAHide, picture, "{\"FadeOut\":true,\"WaitForTween\":true}"),
            A(ScriptActionEnum.SANextScene, null, "1.02_QUIZ"));
    }

    /// <summary>One object for variant "a", one for "b"; the screen shows the chapter's.</summary>
    static void Variants(GameObject canvas)
    {
        var screen = canvas.GetComponent<CalvinorScreen>();
        var objects = new Dictionary<string, GameObject>();
        foreach (var v in new[] { "a", "b" })
        {
            // Both variant objects start active, and each CalvinorVariant lists only its own
            // variant.
            objects[v] = Obj("Variant-" + v, canvas);
            objects[v].AddComponent<CalvinorVariant>().Variants = new List<string> { v };
            Text(objects[v], "Variant " + v);
        }
        // Runs in a second loop because each entry names the other variant's object, so both must
        // already exist. Entry a activates Variant-a and deactivates Variant-b, and entry b does
        // the reverse.
        foreach (var v in new[] { "a", "b" })
        {
            screen.ScreenVariants.Add(new CalvinorScreenVariant
            {
                VariantName = v,
                ActivateObjects = new List<GameObject> { objects[v] },
                DeactivateObjects = new List<GameObject> { objects[v == "a" ? "b" : "a"] },
            });
        }
    }

    /// <summary>Answer buttons laid out as the quizzes expect: Visuals (Button, Image, Text, Image) and an overlay.</summary>
    static void Answers(GameObject quiz, params (string option, bool correct)[] answers)
    {
        foreach (var (option, correct) in answers)
        {
            // Named "Answer " plus the option, so the console's "click Answer blue" finds it, and
            // its Visuals child holds the Button.
            var go = Obj("Answer " + option, quiz);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<AlphaProxy>();
            go.AddComponent<SubtitlesAudio>().SubtitlesSubrip = Srt("Answer " + option);
            Log<CalvinorLogAction>(go, CalvinorLogActionType.GENERIC, "QUIZ CLICK", option);
            var answer = go.AddComponent<CalvinorQuizButton>();
            answer.LogOption = option;
            answer.CorrectAnswer = correct;
            answer.AudioClip = Clip("answer-" + option, 1);
            // The Visuals button calls answer.Clicked, and its label becomes answer.text.
            var visuals = Btn("Visuals", go, "", answer.Clicked);
            answer.text = visuals.GetComponentInChildren<TextMeshProUGUI>();
            // The answer is drawn in its picture, which the single-choice quiz shuffles among the slots.
            answer.image = Obj("Image", visuals).AddComponent<Image>();
            answer.image.sprite = BlankSprite();
            // Naming the sprite after the option lets Show print [picture blue] for the answer
            // drawn in it.
            answer.image.sprite.name = option;
            // The overlay is a sibling of Visuals, outside the button.
            answer.selectedOverlay = Obj("Overlay", go);
            answer.selectedOverlay.AddComponent<Image>();
        }
    }

    static GameObject Question(GameObject canvas, string text)
    {
        var question = Obj("Question", canvas);
        // The question's clip and one-line subtitles sit on Question. The answers go under the
        // returned Quiz object, which callers fill.
        question.AddComponent<QuizAudio>().Question = Clip("question", 1);
        question.AddComponent<SubtitlesAudio>().SubtitlesSubrip = Srt(text);
        var repeat = Btn("RepeatQuestion", canvas, "Repeat question");
        Wire<CalvinorQuizRepeatQuestionButton>(repeat, b => b.Clicked);
        Log<CalvinorLogAction>(repeat, CalvinorLogActionType.GENERIC, "REPEAT QUESTION");
        var quiz = Obj("Quiz", canvas);
        quiz.tag = "Quiz";
        quiz.AddComponent<AudioSource>();
        return quiz;
    }

    static void BuildQuiz()
    {
        var canvas = Screen("1.02_QUIZ", true);
        var quiz = Question(canvas, "Which colour is the sky?");
        quiz.AddComponent<QuizController>().DelayBetweenButtons = 0.25f;
        Answers(quiz, ("blue", true), ("green", false), ("red", false));
        Next(canvas);
        // Single choice logs the answer right after the pick; BuildMulti logs only after Next.
        Script(canvas,
            A(ScriptActionEnum.SAShowQuiz),
            A(ScriptActionEnum.SAWaitQuizSelected),
            A(ScriptActionEnum.SALogQuizAnswer),
            A(ScriptActionEnum.SAWaitNext),
            A(ScriptActionEnum.SANextScene, null, "1.03_MOOD"));
    }

    static void BuildMood()
    {
        var canvas = Screen("1.03_MOOD", true);
        var scale = Obj("SmileScale", canvas, false);
        scale.tag = "SmileScale";
        scale.AddComponent<SmileScaleController>();
        for (int i = 1; i <= 3; i++)
        {
            // The three buttons carry MoodValue 1, 2 and 3.
            Wire<CalvinorSmileButton>(Btn("Smile" + i, scale, "Mood " + i), b => b.Clicked).MoodValue = i;
        }
        var next = Next(canvas);
        Log<CalvinorLogAction>(next, CalvinorLogActionType.MOOD, "MOOD");
        // The script hides Next first and shows it again only after SAWaitSmileSelected, so Next
        // appears only once a mood is picked. That Next button carries both the NEXT log from Next
        // and a MOOD log.
        Script(canvas,
            A(ScriptActionEnum.SAHide, next),
            A(ScriptActionEnum.SAShow, scale, "{\"FadeIn\":true}"),
            A(ScriptActionEnum.SAWaitSmileSelected),
            A(ScriptActionEnum.SAShow, next, "{\"FadeIn\":false}"),
            A(ScriptActionEnum.SAWaitNext),
            A(ScriptActionEnum.SAEndChapter, null, Menu));
    }

    // ===== chapter 2

    static GameObject Animation(GameObject canvas, string name, float seconds, string srt)
    {
        var go = Obj(name, canvas);
        // Only a duration is set, and no playable asset is assigned.
        go.AddComponent<PlayableDirector>().duration = seconds;
        go.AddComponent<SubtitlesAnimation>().SubtitlesSubrip = srt;
        return go;
    }

    static void BuildAnim()
    {
        var canvas = Screen("2.01_ANIM", true);
        // The music track has no subtitles, given as an empty string.
        Tracks(canvas, (Clip("music", 1), ""));
        var music = Obj("Music", canvas);
        music.AddComponent<AudioSource>();
        var anim = Animation(canvas, "Anim", 2, Srt("The story begins.", "And goes on."));
        var loop = Animation(canvas, "LoopAnim", 1, Srt("Again and again."));
        var blur = canvas.transform.Find("Blur Image").gameObject;
        var next = Next(canvas);
        // The first log set is for after the animation, and the second, set below, is for during
        // it; both are tied to anim's director.
        var log2 = Log<CalvinorLog2ActionAnim>(next, CalvinorLogActionType.NEXT, "NEXT", "after the animation");
        log2.Log2 = CalvinorLogActionType.NEXT;
        log2.ActionType2 = "NEXT";
        log2.ActionInfo2 = "during the animation";
        log2.AnimationDirector = anim.GetComponent<PlayableDirector>();
        // The looping animation runs until the first Next. The second Next, after SAShowBlur,
        // leaves for 2.02_MULTI.
        Script(canvas,
            A(ScriptActionEnum.SAPlaySound, music, "{\"ClipIndex\":0,\"Loop\":true}"),
            A(ScriptActionEnum.SAPlayAnimation, anim, "{\"BlurAfterEnd\":true}"),
            A(ScriptActionEnum.SAWaitAnimationFinish, anim),
            A(ScriptActionEnum.SASetState, null, "{\"key\":\"AnimFinished\",\"value\":\"true\"}"),
            A(ScriptActionEnum.SAWaitTime, null, "{\"time\":0.5}"),
            A(ScriptActionEnum.SAStopSound, music),
            A(ScriptActionEnum.SAHideBlur, blur),
            A(ScriptActionEnum.SAPlayAnimation, loop, "{\"Loop\":true}"),
            A(ScriptActionEnum.SAWaitNext),
            A(ScriptActionEnum.SAStopAnimation, loop),
            A(ScriptActionEnum.SAShowBlur, blur),
            A(ScriptActionEnum.SAWaitNext),
            A(ScriptActionEnum.SANextScene, null, "2.02_MULTI"));
    }

    static void BuildMulti()
    {
        var canvas = Screen("2.02_MULTI", true);
        var quiz = Question(canvas, "Which of these are fruit?");
        var multi = quiz.AddComponent<QuizMultiController>();
        multi.DelayBetweenButtons = 0.25f;
        Answers(quiz, ("apple", true), ("pear", true), ("stone", false));
        // Next starts hidden and is handed to QuizMultiController; two of the three answers are
        // correct.
        multi.NextButton = Next(canvas, false);
        Script(canvas,
            A(ScriptActionEnum.SAShowQuiz),
            A(ScriptActionEnum.SAWaitQuizSelected),
            A(ScriptActionEnum.SAWaitNext),
            A(ScriptActionEnum.SALogQuizAnswer),
            A(ScriptActionEnum.SAEndChapter, null, Menu));
    }
}
