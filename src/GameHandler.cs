/*
 * Keeps one game controller alive across scene loads and starts sessions. A new game creates a
 * fresh save. Continuing reads the latest save, loads that level's scene asynchronously and hands
 * the save to the level handler. Each session runs as a coroutine whose handle is kept in a field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using FrontendFramework;
using FrontendFramework.Tasks;
using Rewired;

public class GameHandler : MonoBehaviour
{
    private static GameHandler instance;
    public static GameHandler Instance {
        get {
            if (instance == null)
                instance = new GameObject("GameHandler").AddComponent<GameHandler>();
            return instance;
        }
    }
    [SerializeField]
    private LevelHandler m_LevelLoader;

    void Awake()
    {
        // Awake overwrites the static reference, so Instance returns whichever instance woke last,
        // and DontDestroyOnLoad keeps it through scene changes.
        instance = this;
        DontDestroyOnLoad(this);
    }

    private IEnumerator m_NewGameCoroutine;
    public void NewGame() {
        m_NewGameCoroutine = IEnum_NewGame();
        StartCoroutine(m_NewGameCoroutine);
    }

    private IEnumerator IEnum_NewGame()
    {
        Singleton<SaveGameHandler>.GetInstance().NewSave();

        yield return null;

    }
    
    private IEnumerator m_ContinueGameCoroutine;
    public void ContinueGame()
    {
        m_ContinueGameCoroutine = IEnum_ContinueGame();
        StartCoroutine(m_ContinueGameCoroutine);
    }

    /// <summary>
    /// Reads the latest save, loads the scene of its level and starts the level from the save once
    /// the scene's objects have started.
    /// </summary>
    private IEnumerator IEnum_ContinueGame()
    {
        SaveGameHandler save_handler = Singleton<SaveGameHandler>.GetInstance();
        save_handler.LoadLatestSave();
        SaveGame save_game = save_handler.GetCurrentSave();

        yield return SceneManager.LoadSceneAsync(save_game.m_LevelName);
        // Waits one more frame after loading so the new scene's objects run Start before LoadMap
        // uses LevelHandler.Instance.
        yield return null;

        LevelHandler.Instance.LoadMap(save_game);
    }

    public void GoToArtViewer()
    {
        SceneManager.LoadScene("Continental_Lobby_Dusk_PreproductionMileStone");
    }
}
