/*
 * Lifecycle callbacks for a UI view; pause and resume return a bool, and parameter maps default to
 * null.
 */
using System.Collections.Generic;

public interface I_View {
	void onStart(Dictionary<string, string> param=null);
	bool onPause(Dictionary<string, string> param=null);
	bool onResume(Dictionary<string, string> param=null);
	void onAppPause();
	void onAppResume();
	void onKeyEvent(int key);
	void onChangeLanguage(int _lang);
	void onDestroy();
	void onBack();
	void onRemove();
}
