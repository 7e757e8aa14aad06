/*
 * Shows timed NPC chat lines while a tank agent is inside this trigger. Start sorts the lines by
 * timeStart and builds a pool of bubbles parented to this object. Entering starts a clock. Each
 * Update hides bubbles whose line has ended and starts the next line once its start time arrives,
 * placing it at that line's transform. After the last line's end time the sequence stops. Leaving
 * hides every active bubble and resets the clock.
 */
using UnityEngine;

// requires onEnter/onExit events to be fired based on a collider; creates chat bubble (a spawned child canvas prefab)
// with text array set up, and destroys the new spawned chatbubble prefab instance on trigger exit.
// Use for "chat" along a path while running through an area
public class EntityTriggerNPCChatBubble : EntityTrigger {

    public NPCChatBubbleLine[] lines;

    public WorldChatBubble chatBubblePrefab;
    /// <summary>
    /// The pool starts sized to the line count and creates bubbles through
    /// CreateNewNPCWorldChatBubbleInstance.
    /// </summary>
    private ListReusabeObjects<WorldChatBubble> chatBubbles;
    /// <summary>
    /// Seconds since the sequence began. It is reset on enter, on exit and after the last line
    /// ends.
    /// </summary>
    float chatTimeIndex;
    bool displayingChat;
    /// <summary>
    /// Index of the most recently started line, where -1 means none has started yet.
    /// </summary>
    int chatLineIndex = -1;

    [System.Serializable]
    public class NPCChatBubbleLine {
        public float timeStart;
        public float timeEnd;
        public string textKey;
        public Transform transform;
    }

    #region monobehaviors + event callers

    int Compare(NPCChatBubbleLine a, NPCChatBubbleLine b) {
        return a.timeStart.CompareTo(b.timeStart);
    }

    protected override void Start() {
        base.Start();
        chatBubbles = new ListReusabeObjects<WorldChatBubble>(lines.Length, CreateNewNPCWorldChatBubbleInstance, null);

        // Update starts lines in array order, so they must be sorted by start time for each one to
        // begin on time.
        System.Array.Sort(lines, Compare);

        // A missing or non-trigger collider is only logged, and the component keeps running.
        if ((GetComponent<Collider>() == null) || !GetComponent<Collider>().isTrigger) {
            Debug.LogError("Error: Objects with the script 'EntityTriggerNPCChatBubble' require a trigger collider to be attached.");
        }
    }

    public WorldChatBubble CreateNewNPCWorldChatBubbleInstance() {
        WorldChatBubble wcb = null;
        GameObject bubbleCopy = GameObject.Instantiate(chatBubblePrefab.gameObject);
        wcb = bubbleCopy.GetComponent<WorldChatBubble>();
        // Each bubble shares this object's layer and starts at its local origin with unit scale.
        bubbleCopy.gameObject.layer = this.gameObject.layer;
        bubbleCopy.transform.parent = this.transform;
        bubbleCopy.transform.localPosition = Vector3.zero;
        bubbleCopy.transform.localRotation = Quaternion.identity;
        bubbleCopy.transform.localScale = Vector3.one;
        return wcb;
    }

    bool AgentCanTrigger(Agent a) {
        if (a == null) {
            return false;
        }
        // Only tank agents start or stop the chat. A null agent, meaning a collider without an
        // Agent, is ignored.
        if (a.agentType == AgentType.Tank) {
            return true;
        }
        return false;
    }

    // begin chat bubble for a given line
    void StartChatLine(int lineIx) {
        WorldChatBubble wcb = chatBubbles.NewReusableObject();
        wcb.gameObject.SetActive(true);
        wcb.Display(Language.Get(lines[lineIx].textKey, "NPCDialogs"));
        // The stored line index lets Update look up this bubble's end time.
        wcb.lineIx = lineIx;
        wcb.transform.position = lines[lineIx].transform.position;
    }

    void EndChatLine(WorldChatBubble bubble) {
        bubble.bubbleText.text = string.Empty;
        bubble.lineIx = -1;
        bubble.gameObject.SetActive(false);
    }

    void Update() {
        if (!displayingChat) {
            return;
        }
        chatTimeIndex += Time.deltaTime;
        for (int index = 0; index < chatBubbles.ActiveObjectsCount; index++) {
            WorldChatBubble wcb = chatBubbles.GetActiveObjectAtIndex(index);
            if (wcb == null) {
                continue; // we had a bug somewhere where sometimes the chats set to null
            }
            if (chatTimeIndex >= lines[wcb.lineIx].timeEnd) {
                chatBubbles.RetireActiveObjectAtIndex(index);
                EndChatLine(wcb);
            }
        }

        // At most one line starts per frame. For example, two lines both starting at 2s begin on
        // consecutive frames.
        if (chatLineIndex < lines.Length - 1) {
            if (chatTimeIndex >= lines[chatLineIndex + 1].timeStart) {
                StartChatLine(chatLineIndex + 1);
                chatLineIndex++;
            }
        }
        else {
            // The sequence ends once the clock passes the last sorted line's end time, and Update
            // then goes idle until the next enter.
            if (chatTimeIndex >= lines[lines.Length - 1].timeEnd) {
                chatTimeIndex = 0;
                chatLineIndex = -1;
                displayingChat = false;
            }
        }
    }

    public void OnTriggerEnter(Collider other) {
        if (!on) {
            return;
        }
        Agent agent = other.GetComponent<Agent>();
        if (AgentCanTrigger(agent)) {
            // Re-entering while chat is already showing restarts the sequence from the first line.
            displayingChat = true;
            chatTimeIndex = 0;
            chatLineIndex = -1;
        }
    }

    public void OnTriggerExit(Collider other) {
        Agent agent = other.GetComponent<Agent>();
        if (AgentCanTrigger(agent)) {
            displayingChat = false;
            chatTimeIndex = 0;
            chatLineIndex = -1;
            // Each bubble is cleared and hidden before the pool retires all of them at once.
            for (int index = 0; index < chatBubbles.ActiveObjectsCount; index++) {
                WorldChatBubble wcb = chatBubbles.GetActiveObjectAtIndex(index);
                if (wcb == null) {
                    continue; // we had a bug somewhere where sometimes the chats set to null
                }
                EndChatLine(wcb);
            }
            chatBubbles.RetireAllObjects();
        }
    }

    #endregion
}
