/*
 * Handles investigation input once GameplayLoopManager enables it. Holding Space shows a disease
 * overview and pauses mouse handling. Otherwise a raycast from the main camera finds the object
 * under the cursor each frame. Hovering a book lights its highlight, and releasing the left button
 * on a book opens its description under the scene's Canvas, or a comic for book 99; the next
 * release closes it. Books are told apart by the two digits after the first four characters of
 * their names.
 */
using UnityEngine;

public class ObjectInteractionManager : MonoBehaviour
{
    public GameObject [] DESEASE_DESCRIPTIONS;
    public GameObject DISEASE_OVERVIEW;
    public GameObject GARFIELD_COMIC;
    public GameObject[] BOOK_MOUSEOVERS;

    public GameObject _TutorialText;


    private bool isShowingOverlay;
    private GameObject currentOverlay;
    private GameObject diseaseOverview;
    private bool isCurrentlyActive;
    private int currentMouseOver;

    // Start is called before the first frame update
    void Start()
    {
        isShowingOverlay = false;
        // The overview is instantiated once and only shown or hidden afterwards.
        diseaseOverview = Instantiate(DISEASE_OVERVIEW);
        diseaseOverview.SetActive(false);
        isCurrentlyActive = false;
        currentMouseOver = 0;
        foreach (var bookMouseOver in BOOK_MOUSEOVERS)
        {
            bookMouseOver.SetActive(false);
        }
    }

    /// <summary>
    /// Turning off hides the overview and destroys any open overlay; turning on shows the tutorial
    /// text, which nothing here hides again.
    /// </summary>
    public void SetInteractionActive(bool active)
    {
        if (!active)
        {
            diseaseOverview.SetActive(false);
            if (currentOverlay != null)
            {
                Destroy(currentOverlay);
            }
            isShowingOverlay = false;
        }
        else
        {
            _TutorialText.SetActive(true);
        }

        isCurrentlyActive = active;
    }

    

    // Update is called once per frame
    void Update()
    {
        // Stays inactive until SetInteractionActive(true) is called.
        if (!isCurrentlyActive) return;

        if (Input.GetKeyDown(KeyCode.Space))
        {
            diseaseOverview.SetActive(true);
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            diseaseOverview.SetActive(false);
        }


        if (!Input.GetKey(KeyCode.Space))
        {
            if (!isShowingOverlay)
            {


                // A button release on this frame triggers a pick instead of a hover, so the
                // highlight is not refreshed on that frame.
                if (Input.GetMouseButtonUp(0))
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                    if (Physics.Raycast(ray, out var hit))
                    {
                        RegisterInteraction(hit.transform);
                    }
                }
                else
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                    if (Physics.Raycast(ray, out var hit))
                    {
                        RegisterMouseOver(hit.transform);
                    }
                    else currentMouseOver = 0;
                    UpdateMouseOver();

                }
            }
            else if(Input.GetMouseButtonUp(0))
            {
                Destroy(currentOverlay);
                isShowingOverlay = false;
            }
        }
    }

    /// <summary>
    /// Shows only the highlight whose one-based position equals currentMouseOver. A value of 0
    /// hides them all, and 10 is the tenth entry, used for book 99.
    /// </summary>
    void UpdateMouseOver()
    {
        int curI = 1;
        foreach (var bookMouseOver in BOOK_MOUSEOVERS)
        {
            if (currentMouseOver != curI)
            {
                bookMouseOver.SetActive(false);

            }
            else
            {
                bookMouseOver.SetActive(true);
            }

            curI++;
        }
    }

    public void RegisterMouseOver(Transform interactedObj)
    {
        if (interactedObj.name.Contains("Book"))
        {
           
            // Expects two digits after the name's first four characters, so Book03 gives 3;
            // otherwise Substring or int.Parse throws.
            int ID = int.Parse(interactedObj.name.Substring(4, 2));
            Debug.Log("REGISTERED BOOK: " + ID);

            switch (ID)
            {
                case 1: currentMouseOver = ID; break;
                case 2: currentMouseOver = ID; break;
                case 3: currentMouseOver = ID; break;
                case 4: currentMouseOver = ID; break;
                case 5: currentMouseOver = ID; break;
                case 6: currentMouseOver = ID; break;
                case 7: currentMouseOver = ID; break;
                case 8: currentMouseOver = ID; break;
                case 9: currentMouseOver = ID; break;
                // Book 99 maps to slot 10; any other number clears the highlight.
                case 99: currentMouseOver = 10; break;
                default: 
                     currentMouseOver = 0;
                    break;
            }

        }
        else
        {
            currentMouseOver = 0;
        }
    }

    public void RegisterInteraction(Transform interactedObj)
    {
        if (interactedObj.name.Contains("Book"))
        {
            isShowingOverlay = true;
            int ID = int.Parse(interactedObj.name.Substring(4, 2));
            Debug.Log("REGISTERED BOOK: " + ID);

            if (ID < 90)
            {
                // Book IDs are one-based, so Book01 opens element 0.
                currentOverlay = Instantiate(DESEASE_DESCRIPTIONS[ID - 1],
                    GameObject.Find("Canvas").transform);
            }
            else if (ID == 99)
            {
                currentOverlay = Instantiate(GARFIELD_COMIC,
                    GameObject.Find("Canvas").transform);
            }
        }


        Debug.LogError("!!!");




    }
}
