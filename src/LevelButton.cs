/*
 * A hover button that, on click, either reloads its own scene or asks the level handler to
 * proceed, depending on the action set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using FrontendFramework.Tasks;
using FrontendFramework.Tasks.CoreTasks;

public class LevelButton : HoverButton
{
    public enum Action
    {
        ReloadLevel = 2,
        ProceedLevel = 3
    }

    [Header("Level Button")]
    [SerializeField]
    private Action m_Action;

    public void OnClick()
    {
        switch(m_Action) {
            case Action.ReloadLevel: {
                Reload();
                break;
            } case Action.ProceedLevel: {
                LevelHandler.Instance.ProceedLevel();
                break;
            }
        }
    }

    private void Reload()
    {
        List<Task> tasks = new List<Task>();
        tasks.Add(new ActionTask(()=> { UIManager.GetShellComponent("SaveLoadIndicator").Show(); } ));
        tasks.Add(new TimerTask(0.3f));

        // Unloads and then reloads the scene this button lives in, by name, and only after that
        // starts the map; the save/load indicator is shown around this, with a 0.3 second pause at
        // each end.
        tasks.Add(new UnloadUnitySceneTask(gameObject.scene.name));
        tasks.Add(new DebugLogTask("Reloading Level"));
        tasks.Add(new  LoadUnitySceneTask(gameObject.scene.name, true, false));
        tasks.Add(new ActionTask(StartMap));
        tasks.Add(new ActionTask(()=> { UIManager.GetShellComponent("SaveLoadIndicator").Hide(); } ));
        tasks.Add(new TimerTask(0.3f));

        TaskManager.EnqueueTask(new SequentialTask(tasks));
    }

    public void StartMap()
    {
        // Passes no save, unlike continuing a game, which hands LoadMap the loaded save.
        Object.FindObjectOfType<LevelHandler>().LoadMap(null);
    }
}
