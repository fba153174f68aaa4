/*
 * A single GameRoot persists across scene loads and holds the sound clips and the panel views. It
 * shows one panel at a time by name, and it moves between the start scene (0) and the game scene
 * (1). When the game scene loads, it finds that scene's GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameRoot : View
{
    public static GameRoot instance;

    public Button BtnStartGame;
    public AudioClip[] Acs;
    public AudioSource bgmAs;
    public AudioSource GameAs;
    
    public View[] panels;
    private Dictionary<string, View> panelsDic;

    public GameManager gm;

    
    
    void Start()
    {
        // A second copy, such as one created when scene 0 reloads, destroys itself so that the
        // first keeps its references.
        if (instance)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
            DontDestroyOnLoad(this);
        BtnStartGame.onClick.AddListener(() =>
        {
            StartCoroutine(ClickStartGame());
            
        });

        panelsDic = new Dictionary<string, View>();
        for (int i = 0; i < panels.Length; i++)
        {
            // Panels are keyed by GameObject name, so names must be unique and must match the
            // names passed to ChangePanel.
            panelsDic.Add(panels[i].name, panels[i]);
            panels[i].Init(this);
        }
        ChangePanel(Common.StartPanel);

    }

    /// <summary>
    /// Hides every panel, then shows the named one. Null or empty leaves all panels hidden.
    /// </summary>
    public void ChangePanel(string panelName=null)
    {
        foreach (View view in panelsDic.Values)
        {
            view.ChangeState(false);
        }

        if (!string.IsNullOrEmpty(panelName))
        {
            panelsDic[panelName].ChangeState(true);
        }
    }

    public IEnumerator ClickStartGame()
    {
        ChangeAndPlayAs(Acs[2]);
        AsyncOperation asyncOperation=SceneManager.LoadSceneAsync(1);
        yield return asyncOperation;
        // Found only after the load completes, because the GameManager object lives in scene 1.
        gm=GameObject.Find("GameManager").GetComponent<GameManager>();
        ChangePanel(null);
    }

    public void ClickReturnGame()
    {
        ChangeAndPlayAs(Acs[2]);
        SceneManager.LoadScene(0);
        ChangePanel(Common.StartPanel);
    }
    
    
    
    /// <summary>
    /// Every sound shares GameAs, so a new clip cuts off the one playing.
    /// </summary>
    public void ChangeAndPlayAs(AudioClip ac)
    {
        GameAs.clip = ac;
        GameAs.Play();
    }
}
