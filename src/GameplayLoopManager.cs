/*
 * Runs a scripted patient visit. SetupNewLevel spawns the patient and loads the first line, and
 * each click in Update pulls the next line from SetupNextDialogueLine until it returns false. The
 * symptom lines collected in currentPatientSummary are then shown while ObjectInteractionManager
 * takes input. ListChecker later calls RegisterFinishedDiagnose with the index of the one
 * uncrossed name, which shows a verdict from GetDiagnoseText, turns off interaction and appends a
 * result to the fader's text. A click after a two-second guard starts the pill coroutines and the
 * fade. Update tests isInStartDialogue first, so the ending is not processed while the opening
 * dialogue is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// Drives one patient visit in three phases: the opening dialogue advanced by clicks, the
/// investigation handled by ObjectInteractionManager, and the ending once ListChecker reports one
/// remaining diagnosis. isInStartDialogue and isInEndDialogue select what Update handles. While
/// both are false, Update does nothing: input belongs to the interaction manager, and after the
/// click that starts the pills and the fade, to nothing.
/// </summary>
public class GameplayLoopManager : MonoBehaviour
{
    /// <summary>
    /// Speech bubble for the patient's lines; its first TMP_Text child receives the text, and
    /// SetupUIWithCurrentDialogue shows it only when the patient is speaking.
    /// </summary>
    public GameObject _PatientTextOverlay;
    public GameObject _DocTextOverlay;
    /// <summary>
    /// Shows currentPatientSummary during the investigation and is hidden again once a diagnosis is
    /// registered.
    /// </summary>
    public GameObject _PatientSummaryOverlay;

    public ObjectInteractionManager _ObjInteractionManager;

    /// <summary>
    /// Full-screen fader. EndScene tweens its alpha to 1, and RegisterFinishedDiagnose appends the
    /// result to the TMP_Text beneath it, which the CanvasGroup draws at the group's alpha.
    /// </summary>
    public CanvasGroup _BlackFader;

    /// <summary>
    /// Number of the dialogue line last loaded. SetupNextDialogueLine increments it before choosing
    /// a line, so 1 is the first line and 0 means no line is loaded yet.
    /// </summary>
    private int startDialogueCounter;
    private bool isInStartDialogue;
    private bool isInEndDialogue;


    private int currentLevel;

    private string currentPatientName;
    private string currentDialogueLine;
    /// <summary>
    /// True when currentDialogueLine belongs to the doctor, which sends it to _DocTextOverlay
    /// instead of the patient bubble.
    /// </summary>
    private bool currentDialogueLineIsDoc;
    /// <summary>
    /// Starts as a header and collects only the patient's symptom lines, separated by blank lines,
    /// for display after the opening dialogue.
    /// </summary>
    private string currentPatientSummary;

    public GameObject PATIENT_OBJECT;
    /// <summary>
    /// Prefab spawned by SpawnPills; it needs a Rigidbody, because GetComponent&lt;Rigidbody&gt;()
    /// is pushed right after instantiation.
    /// </summary>
    public GameObject PILL_DOSE;

    /// <summary>
    /// Time.time at which the verdict appeared; Update compares against it to ignore clicks for the
    /// first two seconds.
    /// </summary>
    private float endTime;

    // Start is called before the first frame update
    void Start()
    {
        // Hide all overlays first; SetupNewLevel then turns on just the patient bubble.
        _PatientTextOverlay.SetActive(false);
        _DocTextOverlay.SetActive(false);
        _PatientSummaryOverlay.SetActive(false);
        SetupNewLevel(0);
    }


    /// <summary>
    /// Copies currentDialogueLine into the current speaker's overlay, then shows that overlay and
    /// hides the other. The hidden overlay keeps its old text.
    /// </summary>
    void SetupUIWithCurrentDialogue()
    {
        if (!currentDialogueLineIsDoc)
        {
            _PatientTextOverlay.GetComponentInChildren<TMP_Text>().text = currentDialogueLine;
        }
        else
        {
            _DocTextOverlay.GetComponentInChildren<TMP_Text>().text = currentDialogueLine;
        }

        _PatientTextOverlay.SetActive(!currentDialogueLineIsDoc);
        _DocTextOverlay.SetActive(currentDialogueLineIsDoc);


    }

    void SetupNewLevel(int level)
    {
        // Spawns a new patient at the prefab's own position and rotation; no reference to it is
        // kept.
        Instantiate(PATIENT_OBJECT);

        isInEndDialogue = false;

        currentLevel = level;
        // Reset the summary so each level starts from the header; SetupNextDialogueLine appends to
        // it.
        currentPatientSummary = "SUMMARY\n\n";
        // Only level 0 has a name here; for any other level currentPatientName keeps its previous
        // value.
        switch (currentLevel)
        {
            case 0:
                currentPatientName = "Rick";
                break;
        }
        // Reset before SetupNextDialogueLine, which increments the counter to 1 and loads the
        // first line.
        startDialogueCounter = 0;

        SetupNextDialogueLine();
        SetupUIWithCurrentDialogue();
 
        isInStartDialogue = true;
        // Forces the patient bubble visible whichever speaker was chosen above; for level 0 the
        // first line is the patient's, so the result is the same.
        _PatientTextOverlay.SetActive(true);
        _DocTextOverlay.SetActive(false);

       
        
    }

    /// <summary>
    /// Throws one pill from a fixed point. With a z factor of 0.55 and a scale of 130, the force is
    /// (130, 130, 71.5) in the default force mode.
    /// </summary>
    void SpawnPills()
    {
        var p = Instantiate(PILL_DOSE, new Vector3(-2.131f, 1.128f, -1.68f), Quaternion.identity);
        p.GetComponent<Rigidbody>().AddForce(new Vector3(1, 1, Random.Range(0.5f, 0.6f)) * Random.Range(120.0f, 140.0f));
    }


    // Update is called once per frame
    void Update()
    {
        if (isInStartDialogue)
        {
            if (Input.GetMouseButtonDown(0))
            {
                //Continue in dialogue
                if (SetupNextDialogueLine())
                {
                    SetupUIWithCurrentDialogue();
                }
                else //registered end of dialogue
                {
                    isInStartDialogue = false;
                    // Hand input to the interaction manager. From here both flags are false, so
                    // Update does nothing until a diagnosis is registered.
                    _ObjInteractionManager.SetInteractionActive(true);

                    _PatientTextOverlay.SetActive(false);
                    _DocTextOverlay.SetActive(false);
                    _PatientSummaryOverlay.SetActive(true);
                    // The summary now holds the four symptom lines gathered during the dialogue.
                    _PatientSummaryOverlay.GetComponentInChildren<TMP_Text>().text = currentPatientSummary;

                }
                return;
            }

        }
        else if (isInEndDialogue )
        {

            // Clicks within two seconds of the verdict are ignored so it stays on screen. The flag
            // is cleared first so this block runs only once.
            if (Time.time - endTime > 2.0f && Input.GetMouseButtonDown(0))
            {
                isInEndDialogue = false;
                _DocTextOverlay.SetActive(false);
                // Three concurrent BombPills coroutines each spawn three pills, nine in total, at
                // staggered random times.
                StartCoroutine(BombPills());
                StartCoroutine(BombPills());
                StartCoroutine(BombPills());
                // EndScene runs alongside the pills, so the fade starts three seconds after this
                // click.
                StartCoroutine(EndScene());
            }


            return;
        }
    }

    /// <summary>
    /// Spawns three pills after random waits. The spawns land between 0.2 and 0.4 s, 0.5 and 0.9 s,
    /// and 0.6 and 1.2 s after the coroutine starts.
    /// </summary>
    IEnumerator BombPills()
    {
        yield return new WaitForSeconds(Random.Range(0.2f, 0.4f));
        SpawnPills();
        yield return new WaitForSeconds(Random.Range(0.3f, 0.5f));
        SpawnPills();
        yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
        SpawnPills();
    }



    /// <summary>
    /// Waits three seconds, then raises the fader's alpha linearly to 1 over two seconds, so it
    /// reaches 1 five seconds after the final click.
    /// </summary>
    IEnumerator EndScene()
    {
        yield return new WaitForSeconds(3.0f);

        DOTween.To(() => _BlackFader.alpha, x => _BlackFader.alpha = x, 1, 2.0f)
            .SetEase(Ease.Linear);
    }


    /// <summary>
    /// Called by ListChecker with the zero-based index of the one name left uncrossed. It records
    /// endTime for the click guard in Update, switches Update to the ending and shows the verdict
    /// in the doctor bubble. It also turns off the investigation, which closes any open book
    /// overlay. Only index 8 counts as correct, and the result is appended to the fader's existing
    /// text.
    /// </summary>
    public void RegisterFinishedDiagnose(int winnerID)
    {
        Debug.LogError("FINISHED LEVEL");
        endTime = Time.time;
        isInEndDialogue = true;
        _DocTextOverlay.SetActive(true);
        // string.Replace substitutes every occurrence, so case 11 gets the name twice. Texts
        // without the token, such as cases 3, 14 and 18, are shown unchanged.
        _DocTextOverlay.GetComponentInChildren<TMP_Text>().text = GetDiagnoseText(winnerID).Replace("%NAME%", currentPatientName);

        _PatientSummaryOverlay.SetActive(false);
        _ObjInteractionManager.SetInteractionActive(false);

        if (winnerID == 8)
        {
            _BlackFader.GetComponentInChildren<TMP_Text>().text += " CORRECT!";
        }
        else
        {
            _BlackFader.GetComponentInChildren<TMP_Text>().text += " WRONG... YOU MURDERER!";
        }
    }

    /// <summary>
    /// Maps a list index to its verdict text. Cases 0 to 19 match the twenty entries ListChecker
    /// tracks, and any other value yields ERROR!.
    /// </summary>
    string GetDiagnoseText(int diagID)
    {

        switch (diagID)
        {
            case 0:
                return "%NAME%, this is a tough call. The symptoms you mentioned as well as looking at your appearance makes me quite sure that you are suffering from the so-called Werewolf Snydrome. I am not sure why I even needed to think about this as it is quite obvious just by looking at you. Take three of these pills each day and you should be good.";
            case 1:
                return "%NAME%, have you ever heard of the “Sleeping beauty syndrome”? It is a rare, disorder predominantly reported in adolescent males, characterized by recurrent episodes of hypersomnia and to various degrees, hyperphagia, cognitive disturbances, and hypersexuality. And I am afraid you might actually have this syndrome. To be honest I am not quite sure, but take 2 of these pills all 3 hours and we'll see what happens.";
            case 2:
            return "Alright %NAME%, your symptoms lead to a very well-know disorder named Stone Man's Disease, which is actually a really cool name for a disease.. As far as I know your muscles and connective tissue gets slowly replaced by bones, which sounds really f*cked up. So better take 3 of these pills here all 4 hours to avoid that. Good luck.";
            case 3:
            return "I am sorry to inform you that you seem to suffer from the Walking Corspe Syndrome. This is a rare mental disorder in which the affected person holds the delusional belief that they are already dead, do not exist, are putrefying, or have lost their blood or internal organs. Plus all those symptoms that you actually have mentioned. Believe me, you are not dead. YET. Take one of these pills every morning to keep it like that.";
            case 4:
            return "Thanks for your visit %NAME%, the disease you're suffering from is called 'Alice in Wonderland Syndrome'. Isn't that a beautiful name for a disease? You are quite lucky. Take 2 of these pills every night and you should be good.";
            case 5:
            return "Poor %NAME%, seems you are suffering from Fatal Familial Insomnia, a rare genetic degenerative brain disorder. It is characterized by an inability to sleep (insomnia) that may be initially mild, but progressively worsens, leading to significant physical and mental deterioration. Sucks to be you - take one of those pills every morning and you should be get well soon again.";
            case 6:
            return "Thanks for your visit %NAME%, the disease you're suffering from is called 'Exploding Head Syndrome'. I haven't heard of that one ever before but according to my books, simply take this pill and you'll be good by tomorrow. Maybe use the older bed linen just in case anything happens with your head...";
            case 7:
            return "Alright %NAME%, I diagnose you with Hyperthymesia, also known as piking or hyperthymestic syndrome. This is a condition in which an individual possesses a superior autobiographical memory, meaning he or she can recall the vast majority of personal experiences and events in his or her life. Not sure why this actually causes all those other symptoms you mentioned, but take 1 of these pills every morning and you should be cured. And lose all you memories. I guess.";
            case 8:
                return "Ok %NAME% this case is easy to solve. You are suffering from the Dead Butt Syndrome. Sitting too long can restrict the blood flow, causing gluteal amnesia, which can lead to hip pain, lower backache and problems with your ankles. Uhm, and all those symptoms that you just mentioned. Here's a recipe for some pills, take one each day and start immediately. You should already feel better by tonight.";
            case 9:
            return "%NAME%, this is a tough call. The symptoms you mentioned as well as looking at your appearance makes me quite sure that you are suffering from the so-called Ratititis. You should be really careful, otherwise a rat's tail can burst out of your buttocks and your teeth could turn into fangs. Take three of these pills each day and you should be good.";
            case 10:
            return "Alright %NAME%, your symptoms lead to a very well-know disorder named Fibrodaslaaaaasia Ossificasomething Progressive. This disorder is very agressive and mean, especially the spelling of its name. As far as I know your muscles and connective tissue gets slowly replaced by bones, which sounds really f*cked up. So better take 3 of these pills here all 4 hours to avoid that. Good luck.";
            case 11:
            return "Congratulations %NAME%, you happened to show up with the best disorder anyone can have. It is called Auto-Brewery Syndrome and basically means that you produce ALCOHOL in your own stomach. Isn't that great? You basically get drunk for free. If you plan to navigate a vehicle or don't want to be drunk for some other good reason, take 2 of these pills every morning and 'The %NAME% Valley Microbrewery' closes immediately. ";
            case 12:
            return "Thanks for your visit %NAME%, the disease you're suffering from is called 'Basorexia'. I haven't heard of that one ever before but according to my books, simply take this pill and you'll be good by tomorrow.";
            case 13:
            return "%NAME%, I am afraid you're suffering from Witzelsucht. This is a set of pure and rare neurological symptoms characterized by a tendency to make puns, or tell inappropriate jokes or pointless stories in socially inappropriate situations. And all those other symptoms that you mentioned. Please go home and immediately do the following things that will definitely cure you from telling jokes or feeling happy ever again: Watch the Batman vs. Superman movie, listen to all Enter Shikari albums and finally search for 'Blue Waffle' on Google.";
            case 14:
            return "I am sorry to inform you that you seem to be infected with the Carnosaur Virus. This airborne pathogen infects and impregnates people with dinosaur embryos, which Alien their way out of the unwilling mothers’ wombs. I really hope that this medicine here will help you cure that because otherwise that little demon will grow and kill all mankind. Have a nice evening!";
            case 15:
            return "%NAME%, this is a tough call. The symptoms you mentioned as well as looking at your appearance makes me quite sure that you are suffering from the MacGregor's Syndrome. I only heard about this one from some mediocre movie from the 90's but I am quite sure that these pills should help you getting better. Take 1 after each meal.";
            case 16:
            return "Ok %NAME% this case is easy to solve. You are suffering from Greyscale which is a dreaded and usually fatal disease that can leave flesh stiff and dead, and the skin cracked and flaking, and stone-like to the touch. Uhm, and all those symptoms that you just mentioned. Here's a recipe for some pills, take one each day and start immediately. You should already feel and look better by tonight.";
            case 17:
            return "Thanks for your visit %NAME%, the disease you're suffering from is called 'Super - Infertility'. I haven't heard of the 'Super' version of that one but I think you know what this is all about. Take 2 of these pills after lunch for 2 weeks and you should be cured.";
            case 18:
            return "I am sorry to inform you that you seem to be infected with MEV-1, a hybrid of influenza and the deadly Nipah virus that emerged in Malaysia in the late 1990s. I really hope that this medicine here will help you cure that, if not: Sorry.";
            case 19:
            return "%NAME%, this seems to be the rare case of a Simian Flu infection. If we do not manage to cure you by next week the virus might spread and - according to estimates - kill roughly 99% of Humanity. Please stay away from any apes, take 3 of these pills every day and drink a lot of water. Have a good day.";
            default:
                return "ERROR!";
        }


    }

    /// <summary>
    /// Advances startDialogueCounter and loads that line for the current level into
    /// currentDialogueLine and currentDialogueLineIsDoc. Returns true when a line was loaded.
    /// Returns false once the script is used up or the level has no script, and Update treats that
    /// as the end of the opening dialogue.
    /// </summary>
    bool SetupNextDialogueLine()
    {
        startDialogueCounter++;
        switch (currentLevel)
        {
            case 0:
                switch (startDialogueCounter)
                {
                    case 1:
                        currentDialogueLineIsDoc = false;
                        currentDialogueLine =
                            "Hey Doctor, long time no see. How is your cat doing? ";
                        return true;
                    case 2:
                        // The doctor's line is shown but not added to the summary.
                        currentDialogueLineIsDoc = true;
                        currentDialogueLine =
                            "Hello Rick, my cat unfortunately died three years ago and since then we only have a dog.\nTell me about your symptoms.";
                        return true;
                    case 3:
                        currentDialogueLineIsDoc = false;
                        
                        currentDialogueLine =
                            "I have a terrible headache. I am so sensitive, if I hear the slightest noise my head almost explodes.";
                        currentPatientSummary += currentDialogueLine + "\n\n";
                        return true;
                    case 4:
                        currentDialogueLineIsDoc = false;
                        currentDialogueLine =
                            "Additionally I have 'the runs' if you know what I mean. It's basically all water down there..";
                        currentPatientSummary += currentDialogueLine + "\n\n";
                        return true;
                    case 5:
                        currentDialogueLineIsDoc = false;
                        currentDialogueLine =
                            "Since yesterday my chest also started to hurt, it feels so tight I almost can't stand it anymore.";
                        currentPatientSummary += currentDialogueLine + "\n\n";
                        return true;
                    case 6:
                        currentDialogueLineIsDoc = false;
                        currentDialogueLine =
                            "Finally I also needed to vomit this morning - I was amazed when I looked at it. It almost looked like coffee ground. I love coffee.";
                        currentPatientSummary += currentDialogueLine;
                        return true;
                }

                break;
        }

        // Reached when the counter passes 6 or the level has no case.
        return false;
    }


    
}
