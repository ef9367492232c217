/*
 * Plays dialogues speech by speech on TextMeshPro labels with a per-character fade-in.
 * DoStartDialogue walks the speeches and fires optional start and end events. Characters fade in
 * one after another, and the Confirm input moves to the next speech; pressing it while typing
 * completes the text instead. Event IDs either name a UnityEvent in events or use a d_ prefix for
 * built-in actions such as chaining another dialogue. When the last speech carries exactly two
 * decisions, buttons appear and ChooseDecision runs the chosen event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using System.Linq;
using System.Collections;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

public class DialogueManager : MonoBehaviour
{
    /// <summary>
    /// Inspector-bound event matched by exact eventID from speech and decision hooks.
    /// </summary>
    [System.Serializable]
    public class DialogueEvent
    {
        public string eventID;
        public UnityEvent dialogueEvent;
    }

    public List<DialogueEvent> events = new List<DialogueEvent>();

    public AnimationCurve fadeCurve, moveCurve;

    public List<Dialogue> dialogues = new List<Dialogue>();

    /// <summary>
    /// Typing time is this value times the text length, so 50 characters take 2 seconds.
    /// </summary>
    public const float CHAR_DURATION = 0.04f;
    public const float ANIMATION_DURATION = 0.4f;

    [Header("References")]
    public EventSystem ev;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI speechText;
    public GameObject decisions;
    public Decision[] currentDecisions; 

    PlayerInputActions inputActions;
    /// <summary>
    /// Confirm is set by the Confirm input and consumed by DoStartDialogue. It is also forced to
    /// true when decisions appear, so the coroutine can finish.
    /// </summary>
    bool confirm;

    Color32[] newVertexColors;
    Vector3[] vertices;
    Matrix4x4 matrix;

    void Awake() {
        inputActions = new PlayerInputActions();

        // A value over 0.5 counts as pressed, so a performed callback with a lower value clears
        // the flag.
        inputActions.UIController.Confirm.performed += ctx => {
            confirm = ctx.ReadValue<float>() > 0.5f;
        };

        // Cancel with a value under 0.5 starts the first dialogue in the list.
        inputActions.UIController.Cancel.performed += ctx => {
            if(ctx.ReadValue<float>() < 0.5f) {
                TestMove();
            }
        };
    }

    void Start()
    {
    }

    void TestMove() {
        StartDialogue(dialogues[0]);
    }

    /// <summary>
    /// Input callbacks only fire while this component is enabled.
    /// </summary>
    void OnEnable() {
        inputActions.Enable();
    }

    void OnDisable() {
        inputActions.Disable();
    }

    /// <summary>
    /// Built-in actions for d_ IDs. play-dialogue starts the dialogue whose ID is the first
    /// parameter.
    /// </summary>
    void ExecuteDefaultEvent(string eventID, string[] param)
    {
        if(eventID == "play-dialogue") {
            string paramEventID = param[0];
            StartDialogue(paramEventID);    
        }
    }

    /// <summary>
    /// Splits on '_'. For example, d_play-dialogue_intro runs play-dialogue with the parameters
    /// [intro], split on commas. IDs that do not start with d are matched whole against events, and
    /// a missing one only prints a message.
    /// </summary>
    void ExecuteEvent(string eventID) {
        string[] split = eventID.Split('_');
        if(split[0].Equals("d")) {
            ExecuteDefaultEvent(split[1], split[2].Split(','));
            return;
        }

        DialogueEvent de = events.Where(x => x.eventID.Equals(eventID)).FirstOrDefault();
        if(de != null) de.dialogueEvent.Invoke();
        else print("event not found");
    }

    /// <summary>
    /// Looks up by list index, not by dialogueID.
    /// </summary>
    public void StartDialogue(int dialogueID) {
        StartCoroutine(DoStartDialogue(dialogues[dialogueID]));
    }

    /// <summary>
    /// Uses the first dialogue whose dialogueID matches, and only prints a message when none does.
    /// </summary>
    public void StartDialogue(string dialogueID) {
        Dialogue d = dialogues.Where(x => x.dialogueID.Equals(dialogueID)).FirstOrDefault();

        if(d != null) {
            StartCoroutine(DoStartDialogue(d));
        } else {
            print("dialogue " + dialogueID + " not found");
        }
    }

    /// <summary>
    /// Unlike the other overloads, this one clears the UI selection before starting.
    /// </summary>
    public void StartDialogue(Dialogue dialogue) {
        ev.SetSelectedGameObject(null);
        StartCoroutine(DoStartDialogue(dialogue));
    }

    /// <summary>
    /// Needs at least two DecisionButton children, inactive ones included. The first button gets
    /// focus so input can pick a choice at once.
    /// </summary>
    void ShowDecision(Decision decision1, Decision decision2) {
        currentDecisions = new Decision[2];
        currentDecisions[0] = decision1;
        currentDecisions[1] = decision2;

        DecisionButton[] buttons = decisions.GetComponentsInChildren<DecisionButton>(true);
        buttons[0].Init(decision1.text);
        buttons[1].Init(decision2.text);

        decisions.SetActive(true);
        ev.SetSelectedGameObject(buttons[0].gameObject);
    }

    /// <summary>
    /// yes runs the first decision's event, otherwise the second's, then hides the buttons.
    /// </summary>
    public void ChooseDecision(bool yes) {
        if(yes) {
            ExecuteEvent(currentDecisions[0].onSelected);
        } else {
            ExecuteEvent(currentDecisions[1].onSelected);
        }
        HideDecision();
    }

    void HideDecision() {
        decisions.SetActive(false);
    }

    IEnumerator DoStartDialogue(Dialogue dialogue) {
        confirm = false;
        // Hides the text until the first fade pass sets each character's alpha.
        speechText.alpha = 0;
        for(int i = 0; i < dialogue.speeches.Count; i++) {
            Speech speech = dialogue.speeches[i];
            if(speech.onStartSpeech != "") ExecuteEvent(speech.onStartSpeech);
            nameText.text = speech.actor.actorName;
            speechText.text = speech.text;
            // Rebuilds textInfo for the new text now, because UpdateFade reads its character and
            // vertex data.
            speechText.ForceMeshUpdate();

            int length = speech.text.Length;
            float progress = 0f;

            // For 50 characters, duration is 2 seconds, rate is 0.5 progress per second and
            // percharRate is 0.02.
            float duration = CHAR_DURATION * length;
            float percharRate = 1f / length;
            float rate = 1f / duration;

            confirm = false;
            while(progress < 1f) {
                UpdateFade(progress, percharRate);

                if(confirm) {
                    // Confirm during typing leaves the loop, so the write after it shows every
                    // character at once, and clears the flag so it does not also advance the speech.
                    confirm = false;
                    break;
                }

                progress+= Time.deltaTime * rate;
                yield return null;
            }
            // A final pass at progress 1 leaves every character fully shown, whether typing
            // finished or was skipped.
            UpdateFade(1, percharRate);

            if(speech.onEndSpeech != "") ExecuteEvent(speech.onEndSpeech);

            // Decisions appear only on the last speech and only when exactly two exist. Setting
            // confirm makes the wait below exit at once, so the coroutine ends and ChooseDecision
            // takes over.
            if(i == dialogue.speeches.Count-1 && dialogue.decisions.Length == 2) {
                print("show decisions");
                ShowDecision(dialogue.decisions[0], dialogue.decisions[1]);
                confirm = true;
            }

            while(!confirm) {
                yield return null;
            }
            // Cleared so the same press does not also skip the next speech's typing.
            confirm = false;
        }
    }

    /// <summary>
    /// Character i fades in while progress runs from i*percharRate to (i+1)*percharRate. With
    /// percharRate 0.02, character 10 at progress 0.21 gets time 0.5 and alpha fadeCurve(0.5)*255.
    /// Invisible characters have no quad and are skipped.
    /// </summary>
    void UpdateFade(float progress, float percharRate) {
        int characterCount = speechText.textInfo.characterCount;

        for(int i = 0; i < characterCount; i++) {
            TMP_CharacterInfo charInfo = speechText.textInfo.characterInfo[i];
            
            if (!charInfo.isVisible)
                continue;
                
            int meshIndex   =  charInfo.materialReferenceIndex;
            newVertexColors =  speechText.textInfo.meshInfo[meshIndex].colors32;

            int vertexIndex = speechText.textInfo.characterInfo[i].vertexIndex;

            float time = Mathf.Clamp((progress - i * percharRate) / percharRate, 0f, 1f);
            byte a = (byte)(fadeCurve.Evaluate(time)  * 255);
            // All four quad vertices are set to white, so only alpha carries the curve.
            Color32 c = new Color32(255, 255, 255, a);

            newVertexColors[vertexIndex + 0] = c;
            newVertexColors[vertexIndex + 1] = c;
            newVertexColors[vertexIndex + 2] = c;
            newVertexColors[vertexIndex + 3] = c;
        }

        // Pushes only the changed colour data to the mesh.
        speechText.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }

    /// <summary>
    /// Scales every glyph about its own centre by moveCurve(progress), using the same factor for
    /// all glyphs. The copied vertex data provides the source positions while the live meshInfo
    /// vertices are overwritten.
    /// </summary>
    void UpdateMove(float progress, float percharRate) {
        int characterCount = speechText.textInfo.characterCount;

        TMP_MeshInfo[] vDatas = speechText.textInfo.CopyMeshInfoVertexData();

        for(int i = 0; i < characterCount; i++) {
            TMP_CharacterInfo charInfo = speechText.textInfo.characterInfo[i];
            
            int meshIndex = charInfo.materialReferenceIndex;
            int index =  charInfo.vertexIndex;

            Vector3[] vertices = vDatas[meshIndex].vertices;

            // Corners 0 and 2 are opposite corners of the glyph quad, so their midpoint is its
            // centre. The Vector2 cast drops z.
            Vector3 center = (Vector2)((vertices[index] + vertices[index+2])/2);
            Vector3[] modifVertex = speechText.textInfo.meshInfo[meshIndex].vertices;

            // Each glyph is moved to the origin, scaled, then moved back, so it grows or shrinks
            // in place.
            modifVertex[index] = vertices[index] - center;
            modifVertex[index+1] = vertices[index+1] - center;
            modifVertex[index+2] = vertices[index+2] - center;
            modifVertex[index+3] = vertices[index+3] - center;


            float scaleNow = moveCurve.Evaluate(progress);
            matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity , Vector3.one * scaleNow);

            modifVertex[index] = matrix.MultiplyPoint3x4(modifVertex[index]);
            modifVertex[index+1] = matrix.MultiplyPoint3x4(modifVertex[index+1]);
            modifVertex[index+2] = matrix.MultiplyPoint3x4(modifVertex[index+2]);
            modifVertex[index+3] = matrix.MultiplyPoint3x4(modifVertex[index+3]);

            modifVertex[index] += center;
            modifVertex[index+1] += center;
            modifVertex[index+2] += center;
            modifVertex[index+3] += center;
        }

        // Writes the edited vertices into each sub-mesh and refreshes its geometry.
        for(int i = 0; i < speechText.textInfo.meshInfo.Length; i++) {
            speechText.textInfo.meshInfo[i].mesh.vertices = speechText.textInfo.meshInfo[i].vertices;
            speechText.UpdateGeometry(speechText.textInfo.meshInfo[i].mesh, i);
        }
    }
}
