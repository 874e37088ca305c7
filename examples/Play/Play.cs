// The host: does the engine's part for the game's scripts on the stand-in engine in stubs/. It
// builds the scene, runs frames at 60 a second on typed commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Play
{
    /// <summary>
    /// Every command advances time in whole frames of this length, so Time.time moves 1/60 s per
    /// frame and waiting N seconds takes about 60·N frames.
    /// </summary>
    const float FrameLength = 1f / 60;
    const string Commands = "commands: click, point NAME, press space, release space, cross N, wait SECONDS";

    /// <summary>
    /// Loads a fresh scene with what the three scripts expect and sets their public fields as the
    /// inspector would. Prefabs sit under an inactive holder, so only their copies show.
    /// </summary>
    public static GameplayLoopManager BuildScene()
    {
        // This must come first: it empties Engine.objects and resets time, input, coroutines and
        // tweens, and each new GameObject joins that list as soon as it is built.
        Engine.LoadEmptyScene();
        // The camera sits at x, y = 0 and looks along +z, so a mouse position equal to an object's
        // x, y sends the ray through that object's unit box.
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

        var canvas = new GameObject("Canvas").transform;
        var patientOverlay = Overlay("PatientTextOverlay", "PatientText", canvas);
        var docOverlay = Overlay("DocTextOverlay", "DocText", canvas);
        var summaryOverlay = Overlay("PatientSummaryOverlay", "SummaryText", canvas);
        var fader = Overlay("BlackFader", "FaderText", canvas).AddComponent<CanvasGroup>();
        fader.alpha = 0;
        var tutorial = Child("TutorialText", canvas);
        tutorial.AddComponent<TMP_Text>().text = "Hold Space for the disease overview. Click a book to read it, click again to close it.";
        tutorial.SetActive(false);
        var list = Child("List", canvas);
        list.AddComponent<ListChecker>();
        // These are twenty entries with two-digit names, Crossour01 to Crossour20, each with an
        // Image. They join List in this order, so child index 2 is Crossour03.
        for (int i = 1; i <= 20; i++)
        {
            Child($"Crossour{i:00}", list.transform).AddComponent<Image>();
        }

        var highlights = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            // The first nine books are numbered 1 to 9 and the tenth is numbered 99, giving Book01
            // to Book09 and Book99. highlights[i] takes the same number as the book at i.
            int number = i < 9 ? i + 1 : 99;
            var book = new GameObject($"Book{number:00}");
            book.AddComponent<Collider>();
            // Books stand at x = 2, 4, …, 20. Being two units apart, their unit boxes never
            // overlap, so pointing at one book's position hits only that book.
            book.transform.position = new Vector3(2 * (i + 1), 0, 0);
            highlights[i] = new GameObject($"Highlight{number:00}");
        }

        // Prefabs hang under this inactive holder, so they run no Start or Update, GameObject.Find
        // and Screen skip them, and only copies placed elsewhere appear.
        var prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        var game = new GameObject("GameManager");
        var interaction = game.AddComponent<ObjectInteractionManager>();
        interaction.DESEASE_DESCRIPTIONS = Enumerable.Range(1, 9).Select(i => Child($"DiseaseDescription{i:00}", prefabs)).ToArray();
        interaction.DISEASE_OVERVIEW = Child("DiseaseOverview", prefabs);
        interaction.GARFIELD_COMIC = Child("Comic", prefabs);
        interaction.BOOK_MOUSEOVERS = highlights;
        interaction._TutorialText = tutorial;

        var loop = game.AddComponent<GameplayLoopManager>();
        loop._PatientTextOverlay = patientOverlay;
        loop._DocTextOverlay = docOverlay;
        loop._PatientSummaryOverlay = summaryOverlay;
        loop._ObjInteractionManager = interaction;
        loop._BlackFader = fader;
        loop.PATIENT_OBJECT = Child("Patient", prefabs);
        loop.PILL_DOSE = Child("PillDose", prefabs);
        // Clone copies every component except the Transform, so each instantiated pill carries its
        // own Rigidbody.
        loop.PILL_DOSE.AddComponent<Rigidbody>();
        return loop;
    }

    static GameObject Child(string name, Transform parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent);
        return child;
    }

    static GameObject Overlay(string name, string textName, Transform canvas)
    {
        var overlay = Child(name, canvas);
        // The text sits on a child, so readers reach it with GetComponentInChildren on the
        // overlay.
        Child(textName, overlay.transform).AddComponent<TMP_Text>();
        return overlay;
    }

    public static void Main()
    {
        BuildScene();
        // One frame before the first print lets each script's Start run.
        Engine.RunFrame(FrameLength);
        var screen = Screen();
        screen.ForEach(Console.WriteLine);
        string command;
        while ((command = Console.ReadLine()) != null)
        {
            try
            {
                Run(command);
            }
            catch (Exception e)
            {
                // As the engine does, a script's exception is logged and the game goes on.
                Console.WriteLine($"{e.GetType().Name}: {e.Message}");
            }
            // Screens are compared as multisets, ignoring order. Each new line removes one equal
            // line from the old copy; lines without a match are printed as added and leftovers as
            // gone. For old [A, B, B] and new [B, C], one B matches, so the output is - A, - B, +
            // C.
            var now = Screen();
            var gone = screen.ToList();
            var added = now.Where(line => !gone.Remove(line)).ToList();
            gone.ForEach(line => Console.WriteLine("- " + line));
            added.ForEach(line => Console.WriteLine("+ " + line));
            screen = now;
        }
    }

    static void Run(string command)
    {
        // The command splits into a verb and the rest, so "point Book 02" keeps its space in the
        // argument. A blank line leaves no words, FirstOrDefault gives null and the help line
        // prints.
        var words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        string argument = words.Length > 1 ? words[1] : "";
        switch (words.FirstOrDefault())
        {
            // A press frame and then a release frame, so the scripts see GetMouseButtonDown on the
            // first frame and GetMouseButtonUp on the second.
            case "click":
                Input.SetMouseButton(true);
                Engine.RunFrame(FrameLength);
                Input.SetMouseButton(false);
                Engine.RunFrame(FrameLength);
                return;
            case "point" when argument != "":
                var target = GameObject.Find(argument);
                var camera = Camera.main.transform.position;
                // The offset from the camera is the screen point that ScreenPointToRay turns back
                // into the target's x, y. An unknown or inactive name parks the mouse far from
                // every book.
                Input.mousePosition = target == null ? new Vector3(-1000, -1000, 0)
                    : new Vector3(target.transform.position.x - camera.x, target.transform.position.y - camera.y, 0);
                Engine.RunFrame(FrameLength);
                return;
            case "press" or "release" when argument == "space":
                Input.SetKey(KeyCode.Space, words[0] == "press");
                Engine.RunFrame(FrameLength);
                return;
            // A non-number falls through to the help line. The name is crossed out by calling
            // RegisterClick directly, not through a mouse click.
            case "cross" when int.TryParse(argument, out int number):
                GameObject.Find("List").GetComponent<ListChecker>().RegisterClick(number);
                Engine.RunFrame(FrameLength);
                return;
            // Invariant culture makes "0.5" parse the same in any locale.
            case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                // The frame count is rounded to whole frames and re-evaluated on each pass: wait 1
                // runs 60 frames, wait 0.005 rounds 0.3 down to none, and a negative time runs
                // none.
                for (int frame = 0; frame < Math.Round(seconds / FrameLength); frame++)
                {
                    Engine.RunFrame(FrameLength);
                }
                return;
            default:
                Console.WriteLine(Commands);
                return;
        }
    }

    /// <summary>A line for each active object: its name, its text, and its alpha where it has one.</summary>
    static List<string> Screen() => Engine.Objects.Where(o => o.activeInHierarchy).Select(o =>
    {
        var line = o.name;
        var text = o.GetComponent<TMP_Text>();
        // Newlines are escaped so each object stays on one line for the diff in Main.
        if (text != null) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
        var group = o.GetComponent<CanvasGroup>();
        // An object with both a CanvasGroup and an Image gets two alpha entries.
        if (group != null) line += " alpha " + Alpha(group.alpha);
        var image = o.GetComponent<Image>();
        if (image != null) line += " alpha " + Alpha(image.color.a);
        return line;
    }).ToList();

    /// <summary>
    /// Gives at most two decimals, with a point in any locale: 0.5 prints 0.5, 1 prints 1, and
    /// 0.333 prints 0.33.
    /// </summary>
    static string Alpha(float alpha) => alpha.ToString("0.##", CultureInfo.InvariantCulture);
}
