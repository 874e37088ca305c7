using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in engine's state is static: one test at a time, each on a freshly loaded scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    const float FrameLength = 1f / 60;
    readonly GameplayLoopManager loop = Play.BuildScene();
    /// <summary>
    /// This field is declared after loop, so the lookup runs in the scene that BuildScene has just
    /// made.
    /// </summary>
    readonly ListChecker list = Object.FindObjectOfType<ListChecker>();

    public GameTests() => Engine.RunFrame(FrameLength);

    static void Wait(float seconds)
    {
        // There is no rounding here: frames run while the count is below seconds times 60, so 0.02
        // s runs 2 frames (1.2 rounded up), where the host's wait would run 1.
        for (int frame = 0; frame < seconds / FrameLength; frame++) Engine.RunFrame(FrameLength);
    }

    static void Click()
    {
        Input.SetMouseButton(true);
        Engine.RunFrame(FrameLength);
        Input.SetMouseButton(false);
        Engine.RunFrame(FrameLength);
    }

    /// <summary>The camera looks straight ahead from x, y = 0, so a screen point is a world point.</summary>
    static void Point(string name)
    {
        // The world position is used as is, which matches the host's offset because the camera
        // stands at x, y = 0. Passing null parks the mouse away from every book.
        Input.mousePosition = name == null ? new Vector3(-1000, -1000, 0) : GameObject.Find(name).transform.position;
        Engine.RunFrame(FrameLength);
    }

    static void Space(bool held)
    {
        Input.SetKey(KeyCode.Space, held);
        Engine.RunFrame(FrameLength);
    }

    /// <summary>
    /// Returns the first TMP_Text on the overlay or under it, searching depth first.
    /// </summary>
    static string Text(GameObject overlay) => overlay.GetComponentInChildren<TMP_Text>().text;
    /// <summary>
    /// Instantiated copies carry the (Clone) suffix, which tells them apart from the inactive
    /// prefabs.
    /// </summary>
    static List<GameObject> Shown(string name) => Engine.Objects.Where(o => o.activeInHierarchy && o.name == name).ToList();
    /// <summary>
    /// These are indices into BOOK_MOUSEOVERS, so 2 is Highlight03 and 9 is Highlight99. activeSelf
    /// is read, not activeInHierarchy.
    /// </summary>
    int[] Lit() => Enumerable.Range(0, 10).Where(i => loop._ObjInteractionManager.BOOK_MOUSEOVERS[i].activeSelf).ToArray();
    /// <summary>
    /// The verdict is whatever text sits under the black fader.
    /// </summary>
    string Verdict() => Text(loop._BlackFader.gameObject);

    void EndDialogue()
    {
        // Six clicks, as the opening test counts them: one to reach the doctor's line, four
        // symptom lines, and one to reach the summary.
        for (int line = 0; line < 6; line++) Click();
    }

    /// <summary>
    /// Crosses out the other nineteen names in ascending order, with a frame after each, so name is
    /// the last one left uncrossed.
    /// </summary>
    void LeaveOnly(int name)
    {
        foreach (int other in Enumerable.Range(1, 20).Where(n => n != name))
        {
            list.RegisterClick(other);
            Engine.RunFrame(FrameLength);
        }
    }

    [Fact]
    public void OpeningDialogueShowsEachLineThenTheSummary()
    {
        var patient = loop._PatientTextOverlay;
        var doc = loop._DocTextOverlay;
        Assert.Equal("Hey Doctor, long time no see. How is your cat doing? ", Text(patient));
        Assert.False(doc.activeSelf);
        Click();
        Assert.True(doc.activeSelf);
        Assert.False(patient.activeSelf);
        Assert.StartsWith("Hello Rick", Text(doc));
        var symptoms = new List<string>();
        for (int line = 3; line <= 6; line++)
        {
            Click();
            Assert.True(patient.activeSelf);
            Assert.False(doc.activeSelf);
            symptoms.Add(Text(patient));
        }
        Assert.Empty(Shown("TutorialText"));
        Click();
        Assert.False(patient.activeSelf);
        Assert.False(doc.activeSelf);
        Assert.True(loop._PatientSummaryOverlay.activeSelf);
        Assert.Equal("SUMMARY\n\n" + string.Join("\n\n", symptoms), Text(loop._PatientSummaryOverlay));
        Assert.Single(Shown("TutorialText"));
        Space(true);
        Assert.Single(Shown("DiseaseOverview(Clone)"));
    }

    [Fact]
    public void SpaceHeldShowsTheDiseaseOverview()
    {
        EndDialogue();
        Space(true);
        Assert.Single(Shown("DiseaseOverview(Clone)"));
        Space(false);
        Assert.Empty(Shown("DiseaseOverview(Clone)"));
    }

    [Fact]
    public void PointingAtABookLightsItsHighlightAlone()
    {
        EndDialogue();
        Point("Book03");
        Assert.Equal(new[] { 2 }, Lit());
        Point("Book99");
        Assert.Equal(new[] { 9 }, Lit());
        Point(null);
        Assert.Empty(Lit());
    }

    [Fact]
    public void ClickingABookOpensItsPageAndTheNextClickClosesIt()
    {
        EndDialogue();
        Point("Book02");
        Click();
        var page = Assert.Single(Shown("DiseaseDescription02(Clone)"));
        Assert.Equal("Canvas", page.transform.parent.name);
        Click();
        Assert.Empty(Shown("DiseaseDescription02(Clone)"));
        Point("Book99");
        Click();
        Assert.Single(Shown("Comic(Clone)"));
    }

    [Fact]
    public void CrossingOutTogglesANameAndTheLastOneLeftIsTheDiagnosis()
    {
        EndDialogue();
        var image = list.transform.GetChild(2).GetComponent<Image>();
        list.RegisterClick(3);
        Assert.Equal(1, image.color.a);
        list.RegisterClick(3);
        Assert.Equal(0, image.color.a);
        LeaveOnly(5);
        Assert.Contains("'Alice in Wonderland Syndrome'", Text(loop._DocTextOverlay));
        Assert.Equal(" WRONG... YOU MURDERER!", Verdict());
    }

    [Fact]
    public void TheRightDiagnosisGivesTheCorrectVerdictAndEndsTheInvestigation()
    {
        EndDialogue();
        LeaveOnly(9);
        Assert.True(loop._DocTextOverlay.activeSelf);
        Assert.StartsWith("Ok Rick this case is easy to solve. You are suffering from the Dead Butt Syndrome.", Text(loop._DocTextOverlay));
        Assert.EndsWith(" CORRECT!", Verdict());
        Assert.False(loop._PatientSummaryOverlay.activeSelf);
        Space(true);
        Assert.Empty(Shown("DiseaseOverview(Clone)"));
    }

    [Fact]
    public void AClickAfterTheVerdictThrowsNinePillsAndFadesToBlack()
    {
        EndDialogue();
        LeaveOnly(9);
        // Waits just over two seconds after the verdict before clicking; the last test shows that
        // an earlier click leaves the verdict standing.
        Wait(2.05f);
        Click();
        Assert.False(loop._DocTextOverlay.activeSelf);
        Wait(1.2f);
        var pills = Shown("PillDose(Clone)");
        Assert.Equal(9, pills.Count);
        Assert.All(pills, pill => Assert.True(pill.GetComponent<Rigidbody>().velocity.x >= 120));
        Wait(1.7f);
        Assert.Equal(0, loop._BlackFader.alpha);
        Wait(2.2f);
        Assert.Equal(1, loop._BlackFader.alpha);
    }

    [Fact]
    public void BeforeTheDialogueEndsSpaceAndBooksDoNothing()
    {
        Space(true);
        Assert.Empty(Shown("DiseaseOverview(Clone)"));
        Space(false);
        Point("Book02");
        Assert.Empty(Lit());
        Click();
        Assert.Empty(Shown("DiseaseDescription02(Clone)"));
    }

    [Fact]
    public void WhileSpaceIsHeldBooksNeitherLightNorOpen()
    {
        EndDialogue();
        Space(true);
        Point("Book02");
        Assert.Empty(Lit());
        Click();
        Assert.Empty(Shown("DiseaseDescription02(Clone)"));
    }

    [Fact]
    public void TheVerdictStandsAgainstAQuickClickAndALastCrossOut()
    {
        EndDialogue();
        LeaveOnly(9);
        Click();
        Wait(1.3f);
        Assert.True(loop._DocTextOverlay.activeSelf);
        Assert.Empty(Shown("PillDose(Clone)"));
        list.RegisterClick(9);
        Assert.Equal(" CORRECT!", Verdict());
    }
}
