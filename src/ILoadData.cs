/*
 * Declares the load, translate, include, event and clear calls an implementer provides.
 */
using UnityEngine;
using static CustomNetwork;

public interface ILoadData {

	void LoadData();
	void BeforehandTranslate();
	void SetInCludeData();
	void SetGameEvent(GameEventInfo info);
	void ClearData();
}
