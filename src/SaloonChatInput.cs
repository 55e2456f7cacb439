/*
 * Runs the saloon chat input field and its public and private text lists. Start finds the Chat and
 * ChatPanelManager on the SaloonManager object, subscribes to public messages, and hooks the
 * PrivateChatWrapper's challenge events. Every line is coloured by sender and routed to one of the
 * two lists through UpdateTextList. Submitting sends the text to public chat or, in private mode,
 * to the current private room, and the exact word "challenge" is sent as a challenge invite. A
 * received invite switches to that user's room and fetches their player info, then creates a
 * Photon room and sends its name back. A received accept joins the named room.
 */
using System;
using System.Linq;
using BackendService;
using BackendService.Chat;
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class SaloonChatInput : MonoBehaviour
{
    public ChatPanelManager chatPanelManager;

    /// <summary>
    /// Public list; Start looks up its child named "puLabel".
    /// </summary>
    public UISortedTextList puTextList;
    /// <summary>
    /// Private list; Start looks up its child named "prLabel".
    /// </summary>
    public UISortedTextList prTextList;
    
    bool mIgnoreNextEnter = false;
    Chat chat;
    UIInput mInput;
    UILabel	puLabel;
    UILabel	prLabel;
    /// <summary>
    /// Decides where OnSubmit sends text, and changes only through SwitchPublicChat.
    /// </summary>
    private bool publicChat = true;

    /// <summary>
    /// While this is false, every new line makes the chat panel blink.
    /// </summary>
    public bool IsChatOn { get; set; }

    public CaseInsensetiveString OtherUsername
    {
        get { return this.privateChatWrapper.OtherUsername; }
        set { this.privateChatWrapper.OtherUsername = value; }
    }

    private PrivateChatWrapper privateChatWrapper;

	// Use this for initialization
	void Start ()
	{
	    // An object named SaloonManager must exist when Start runs, or the lookups that follow
	    // fail.
	    var saloonManager = GameObject.Find("SaloonManager");
	    
        chat = saloonManager.GetComponent<Chat>();
        chat.OnMessageSubmitEvent += UpdateTextList;
        chatPanelManager	= saloonManager.GetComponent<ChatPanelManager>();

	    puLabel = Utils.FindChild(puTextList.transform, "puLabel").GetComponent<UILabel>();
	    prLabel = Utils.FindChild(prTextList.transform, "prLabel").GetComponent<UILabel>();
        mInput = GetComponent<UIInput>();

	    // The PrivateChatWrapper must sit on the same GameObject.
	    privateChatWrapper = GetComponent<PrivateChatWrapper>();
	    privateChatWrapper.OnChallengeInvite += OnChallengeInvite;
	    privateChatWrapper.OnChallengeAccepted += OnChallengeAccepted;
        IsChatOn = false;
    }

    private void OnChallengeAccepted(Message msg, string roomName)
    {
        Debug.Log(">> CHALLENGE ACCEPTED FROM " + msg.FromUsername + " / Room: " + roomName);
        PhotonNetwork.JoinRoom(roomName);
    }

    /// <summary>
    /// A null result means the inviter's info was not fetched, and the challenge is dropped. For
    /// playerName "p1" and OtherUsername "p2", the room is named "p1_p2". The name is sent to the
    /// inviter, and then a visible, open room for at most 2 players is created.
    /// </summary>
    private void OnDone(PlayerInfo fetchedInfo)
    {
        if (fetchedInfo != null)
        {
            InfoHolder.EnemyInfo = fetchedInfo;
            var roomName = PhotonNetwork.playerName + "_" + privateChatWrapper.OtherUsername;
            privateChatWrapper.SendChallengeAccept(roomName);
            PhotonNetwork.CreateRoom(roomName, true, true, 2);
        }
    }

    private void OnChallengeInvite(Message msg)
    {
        Debug.Log(">> CHALLENGE INVITE FROM " + msg.FromUsername);
        if (privateChatWrapper.OtherUsername != msg.FromUsername)
        {
            // SendChallengeAccept and the room name in OnDone both rely on the inviter's room
            // being current, so the view switches to it first.
            privateChatWrapper.OtherUsername = msg.FromUsername;
        }
        ServerUtils.FetchPlayerInfoFromServer(msg.FromUsername, OnDone);
    }

    public void RecieveFriendMessageFromServer()
    {
        ClearPrivateMessages();
        UpdateTextList("Stranger", "TEST PRIVATE MESSAGE",true);
        SwitchPublicChat(false);
    }

    public void SwitchPublicChat(bool isPublic)
    {
        this.publicChat = isPublic;
    }

    /// <summary>
    /// Nothing is sent when puTextList is null or the stripped text is empty. Public text is echoed
    /// into the list at once with a null sender, which is shown as "Me". Private text is not added
    /// to the list here.
    /// </summary>
    public void OnSubmit()
    {
        if (puTextList != null)
        {
            string value = NGUITools.StripSymbols(mInput.value);

            if (!String.IsNullOrEmpty(value))
            {
                if (publicChat)
                {
                    UpdateTextList(null, value, false);
                    chat.SendPublicMassege(value);
                }
                else
                {
                    // Only the exact stripped text "challenge" becomes an invite; anything else is
                    // sent as plain text.
                    if (value == "challenge") privateChatWrapper.SendChallengeInvite();
                    else
                    {
                        privateChatWrapper.SendChatMessage(value);
                    }
                }

                mInput.value = string.Empty;
                // Focus stays in the field so the user can keep typing.
                mInput.selected = true;
            }
        }
        this.mIgnoreNextEnter = false;
    }

    public void ClearPrivateMessages()
    {
        this.prTextList.Clear();
    }

    /// <summary>
    /// This two-argument form is the one subscribed to Chat.OnMessageSubmitEvent, and it always
    /// targets the public list.
    /// </summary>
    public void UpdateTextList(string sender, string messageContent)
    {
        this.UpdateTextList(sender, messageContent, false);
    }

    public void UpdateTextList(string sender, string messageContent,bool privateMsg)
    {
        this.UpdateTextList(sender, messageContent, privateMsg, -1);
    }

    public void UpdateTextList(string sender,string messageContent,bool privateMsg,int index)
    {
        string formattedMessage = FormatMessage(sender, messageContent);

        UISortedTextList textList = privateMsg ? this.prTextList : this.puTextList;

        // With 10 paragraphs, index 0 inserts at position 10, the end of the list, and index 3
        // inserts at position 7.
        if (index == -1)
            textList.Add(formattedMessage);
        else
            textList.Insert(textList.ParagraphCount - index, formattedMessage);

        if (!this.IsChatOn)
        {
            this.chatPanelManager.NotifyBlinker();
        }
    }
    public static string FormatMessage(string sender,string messageContent)
    {
        // The colour is chosen before the sender is renamed to "Me", so the current user's lines
        // stay yellow. The result is closed with [-] and passed through ArabicBidi.convertLine.
        UnityEngine.Color senderColor = GetNameColor(sender);

        if(sender == null || sender == ServerHelper.Server.CurrentUserInfo.Username)
            sender = "Me";

        return ArabicBidi.convertLine(
            "[" + Utils.ColorToHex(senderColor) + "]"
            + sender +
            ": " + messageContent + "[-]"
            );
    }

    public static Color GetNameColor(string sender)
    {
        // A null sender stands for the current user, as in FormatMessage.
        if(sender == null || sender == ServerHelper.Server.CurrentUserInfo.Username)
            return Color.yellow;

        if(ServerHelper.FriendshipServer.Friends.Contains(sender))
            return Color.green;

        return Color.red;
    }
    // Update is called once per frame
    void Update ()
    {
        // Releasing Enter while chat is on and the field is not focused puts focus in the field
        // and limits it to one line.
        if (Input.GetKeyUp(KeyCode.Return))
        {
            if (!mIgnoreNextEnter && !mInput.selected && IsChatOn)
            { 
                mInput.label.maxLineCount = 1;
                mInput.selected = true;
            }
            mIgnoreNextEnter = false;
        }
    }

    void OnEnable()
    {
        // Start subscribes the first time; this puts back what OnDisable took away.
        if (chat != null)
        {
            chat.OnMessageSubmitEvent += UpdateTextList;
        }
    }

    public void OnDisable()
    {
        // Without this, a disabled object would still receive public lines. The null check covers
        // a disable that happens before Start.
        if (chat != null)
        {
            chat.OnMessageSubmitEvent -= UpdateTextList;
        }
    }
}
