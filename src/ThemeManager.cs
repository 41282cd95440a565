using UnityEngine;

public class ThemeManager : Singleton<ThemeManager> {

	public UITheme Theme;

	// Start is called before the first frame update
	void Start() {
		
	}

	// Update is called once per frame
	void Update() {
		
	}

	public static UITheme GetTheme() {
		// Scene search, not the singleton instance; throws NullReferenceException if no
		// ThemeManager exists.
		return FindObjectOfType<ThemeManager>().Theme;
	}
}
