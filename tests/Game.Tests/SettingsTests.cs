/*
 * Tests that drive the settings screen through the UI shell. Each one opens Settings from a menu,
 * picks a group page, finds a control by its label text and changes it. It then checks the backing
 * setting variable, the engine state that variable targets (Screen, Wwise global RTPCs, the
 * post-processing profile, localization) and the binary settings.sav. The save round trip depends
 * on call order: Back writes the file, and EngineLoop.Reset followed by Shell.ToMainMenu starts
 * the game again, which reads it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FrontendFramework.Tasks;
using I2.Loc;
using Settings.Variables;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// Loads a setting asset by name from Resources; for example, "MasterVolume" becomes the
        /// path "Settings/Variables/MasterVolume".
        /// </summary>
        static T Variable<T>(string name) where T : ReferenceableVariable
        {
            return Resources.Load<T>("Settings/Variables/" + name);
        }

        static float Rtpc(string name)
        {
            // Converts the RTPC name to its Wwise ID and reads the current global value; the tests
            // expect a 0..100 scale, so a volume of 0.46 reads as 46.
            return AkSoundEngine.GlobalRTPCValues[AkSoundEngine.GetIDFromString(name)];
        }

        string SavePath { get { return Path.Combine(DataPath, "settings.sav"); } }

        SerializableSettingGroup ReadSave()
        {
            using (FileStream file = File.OpenRead(SavePath))
            {
                // File.OpenRead throws if no save exists yet, so callers must only read after
                // something has written the file.
                return (SerializableSettingGroup)SerializeUtil.CreateBinaryFormatter().Deserialize(file);
            }
        }

        /// <summary>Opens Settings from the main menu and picks a group; returns the page's controls.</summary>
        static Transform OpenGroup(string group)
        {
            // Settings is only opened when it is not already active, so consecutive calls switch
            // groups on the same screen.
            if (!Shell.IsActive("Settings"))
            {
                Shell.ClickOnScreen("Buttons/Settings");
                Shell.RunUntil(() => Shell.IsActive("Settings") && Shell.Idle, 300);
            }
            Shell.ClickOnScreen("Groups/" + group);
            // TargetPanel holds one child row per setting; Control searches these rows.
            return AnchorManager.GetAnchor(AnchorLocation.Center).GetComponentInChildren<SettingsPage>().TargetPanel;
        }

        static T Control<T>(Transform page, string term) where T : Component
        {
            // A row is a direct child whose first TextMeshProUGUI text equals the term; First
            // throws if no row matches.
            Transform row = page.Cast<Transform>().First(t => t.GetComponentInChildren<TextMeshProUGUI>().text == term);
            // Takes the first component of type T inside the matched row.
            return row.GetComponentInChildren<T>();
        }

        [Fact]
        public void ChangedSettingsAreAppliedSavedOnBackAndFoundAtTheNextStart()
        {
            // Registering a second language lets the Language dropdown index 1, chosen later,
            // select "de".
            LocalizationManager.AddLanguage("Deutsch", "de");
            Shell.ToMainMenu();
            Shell.ClickOnScreen("Buttons/Settings");
            Assert.True(Shell.RunUntil(() => Shell.IsActive("Settings") && Shell.Idle, 300));
            // Group buttons are compared in child order, so reordering them breaks this assertion.
            string[] groups = Shell.ActiveScreen.transform.Find("Groups").Cast<Transform>().Select(t => t.name).ToArray();
            Assert.Equal(new[] { "Display", "Audio", "Graphics", "Game" }, groups);

            // Audio: a slider per volume; moving one sets the variable (two decimals) and its Wwise RTPC.
            // A value outside the slider's default 0..1 shows as it is, within the setting's own range.
            Variable<FloatSetting>("VoiceVolume").MaxValue = 100f;
            // MaxValue is raised first so that 50 lies inside the setting's own range.
            Variable<FloatSetting>("VoiceVolume").RuntimeValue = 50f;
            Transform page = OpenGroup("Audio");
            Assert.Equal(50f, Control<Slider>(page, "Settings/VoiceVolume").value);
            Assert.Equal(4, page.GetComponentsInChildren<Slider>().Length);
            Slider master = Control<Slider>(page, "Settings/MasterVolume");
            Assert.Equal(1f, master.value);
            // Trace: 0.456 is rounded to 0.46 on the variable, the RTPC becomes 46 and the value
            // label shows "46".
            master.value = 0.456f;
            Assert.Equal(0.46f, Variable<FloatSetting>("MasterVolume").RuntimeValue);
            Assert.Equal(46f, Rtpc("Master_Volume"), 3);
            Assert.Equal("46", master.transform.Find("Value").GetComponent<TextMeshProUGUI>().text);

            // Display: resolution through Screen, fullscreen through UIManager.
            Frames(1);
            page = OpenGroup("Display");
            Frames(1);
            TMP_Dropdown resolution = Control<TMP_Dropdown>(page, "Settings/Resolution");
            Assert.Equal("1920 x 1080", resolution.captionText.text);
            // The option is found by its text; FindIndex returns -1 if "1600 x 900" is absent.
            resolution.value = resolution.options.FindIndex(o => o.text == "1600 x 900");
            Assert.Equal(1600, Screen.width);
            Assert.Equal(new Vector2Int(1600, 900), Variable<Int2Setting>("GameResolution").RuntimeValue);
            Assert.True(Screen.fullScreen);
            // Fullscreen starts true, so a single click turns it off.
            Shell.Click(Control<Toggle>(page, "Settings/Fullscreen").gameObject);
            Assert.False(Screen.fullScreen);

            // Graphics: bloom off reaches the post-processing volume on the next frame.
            page = OpenGroup("Graphics");
            Frames(1);
            Shell.Click(Control<Toggle>(page, "Settings/Bloom").gameObject);
            PostProcessVolume volume = Object.FindObjectOfType<PostProcessVolume>();
            volume.profile.TryGetSettings(out Bloom bloom);
            volume.profile.TryGetSettings(out Grain grain);
            // Only Bloom is switched off; Grain staying enabled shows the toggle affects one
            // effect alone.
            Assert.False(bloom.enabled.value);
            Assert.True(grain.enabled.value);

            // Game: the language through the localization manager.
            page = OpenGroup("Game");
            Frames(1);
            Control<TMP_Dropdown>(page, "Settings/Language").value = 1;
            Assert.Equal("de", LocalizationManager.CurrentLanguageCode);

            // Back saves and returns to the main menu.
            Shell.ClickOnScreen("Back");
            Assert.True(Shell.RunUntil(() => Shell.IsActive("MainMenu") && Shell.Idle, 300));
            // Back persisted the rounded 0.46, not the raw slider value.
            Assert.Equal(0.46f, ReadSave().GetSetting("MasterVolume").FloatValue);
            // Leaving Settings removes the SettingsPage from the center anchor.
            Assert.Null(AnchorManager.GetAnchor(AnchorLocation.Center).GetComponentInChildren<SettingsPage>());

            // A new start reads settings.sav.
            EngineLoop.Reset();
            Shell.ToMainMenu();
            Assert.Equal(0.46f, Variable<FloatSetting>("MasterVolume").RuntimeValue);
            Assert.Equal(46f, Rtpc("Master_Volume"), 3);
            Assert.False(Variable<BoolSetting>("Fullscreen").RuntimeValue);
            Assert.False(Screen.fullScreen);
            Assert.False(Variable<BoolSetting>("Bloom").RuntimeValue);
            Assert.Equal(new Vector2Int(1600, 900), Variable<Int2Setting>("GameResolution").RuntimeValue);
            Assert.Equal("de", Variable<StringSetting>("Language").RuntimeValue);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void FirstStartWritesTheDefaultsAndASavedValueWinsOverTheDefault()
        {
            // Precondition: no save exists, so this start is a first start.
            Assert.False(File.Exists(SavePath));
            Shell.ToMainMenu();
            // The first start must have written the defaults, for example a music volume of 0.8,
            // which gives an RTPC of 80.
            SerializableSettingGroup saved = ReadSave();
            Assert.Equal(0.8f, saved.GetSetting("MusicVolume").FloatValue);
            Assert.True(saved.GetSetting("Fullscreen").BoolValue);
            Assert.Equal("en", saved.GetSetting("Language").StringValue);
            Assert.Equal(0.8f, Variable<FloatSetting>("MusicVolume").RuntimeValue);
            Assert.Equal(80f, Rtpc("Music_Volume"), 3);
            Assert.True(Screen.fullScreen);

            saved.GetSetting("MusicVolume").FloatValue = 0.3f;
            // FileMode.Create truncates the old file before the edited group is written back.
            using (FileStream file = File.Open(SavePath, FileMode.Create))
            {
                SerializeUtil.CreateBinaryFormatter().Serialize(file, saved);
            }
            EngineLoop.Reset();
            Shell.ToMainMenu();
            // The saved 0.3 replaces the default 0.8, and the RTPC follows at 30.
            Assert.Equal(0.3f, Variable<FloatSetting>("MusicVolume").RuntimeValue);
            Assert.Equal(30f, Rtpc("Music_Volume"), 3);
        }

        [Fact]
        public void SettingsFromThePauseMenuGoBackToThePauseMenu()
        {
            MetagameManager metagame = CampaignScene.ToMainMenu();
            metagame.GameData = new MetagameData(metagame.MapDataCollection.GetMapByIndex(0));
            // Inside a level the menu background (and its "Camera Holder") is unloaded.
            TaskMetaprogramming.StartNewSequence(true);
            // The unload runs inside its own task sequence, closed by EndContext, and the two
            // frames let it finish before the level loads.
            TaskMetaprogramming.UnloadMenuBackground();
            TaskManager.EnqueueTask(TaskMetaprogramming.EndContext());
            Frames(2);
            LevelScene.InScene("Level Test", new LevelScene.Options().NoEnemies());
            // Escape is held for exactly one EngineLoop.Step and then released, giving a single
            // press that opens the pause menu.
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.Step();
            Input.SetKey(KeyCode.Escape, false);
            Assert.True(Shell.RunUntil(() => Shell.IsActive("IngameMenu") && Shell.Idle));

            Shell.ClickOnScreen("SettingsButton");
            Assert.True(Shell.RunUntil(() => Shell.IsActive("Settings") && Shell.Idle, 300));
            Shell.ClickOnScreen("Back");
            // Back returns to IngameMenu, the screen Settings was opened from, rather than to the
            // main menu.
            Assert.True(Shell.RunUntil(() => Shell.IsActive("IngameMenu") && Shell.Idle, 300));
            // Leaving Settings from the pause menu also writes the save.
            Assert.True(File.Exists(SavePath));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData(0.456f, 0.46f)]
        public void FloatSettingRoundsToTwoDecimals(float value, float expected)
        {
            FloatSetting setting = Variable<FloatSetting>("EffectsVolume");
            setting.RuntimeValue = value;
            // The setter rounds, so reading straight back gives 0.46 for 0.456.
            Assert.Equal(expected, setting.RuntimeValue);
        }
    }
}
