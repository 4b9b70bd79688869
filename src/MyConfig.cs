using UnityEngine;

/// <summary>
/// Settings and statistics over PlayerPrefs; each setter saves.
/// </summary>
public class MyConfig {
	public bool IsMusicEnabled(){
		return PlayerPrefs.GetInt("music_enabled", 1) == 1;
	}

	public void SetMusicEnabled(bool enabled){
		setInt("music_enabled", enabled ? 1 : 0);
	}

	public bool IsSoundEnabled(){
		return PlayerPrefs.GetInt("sound_enabled", 1) == 1;
	}

	public void SetSoundEnabled(bool enabled){
		setInt("sound_enabled", enabled ? 1 : 0);
		NGUITools.soundVolume = enabled ? 1 : 0;
	}

	public string GetLang(){
		return PlayerPrefs.GetString("lang", "en");
	}

	public void setPackLastLevel(int pack, int level){
		setInt("pack_last_level_" + pack, level);
	}

	public void incrLevelVisitedTimes(string pack_name, int level){
		incr("level_visited_" + pack_name + "_" + level, 1);
	}

	public void incrLevelPlayedSeconds(string pack_name, int level, int seconds){
		incr("level_seconds_" + pack_name + "_" + level, seconds);
	}

	public void incrBalloonsCreated(int count){
		incr("balloons_created", count);
	}

	public void incrBalloonsBlowed(int count){
		incr("balloons_blowed", count);
	}

	private void incr(string key, int count){
		setInt(key, PlayerPrefs.GetInt(key, 0) + count);
	}

	private void setInt(string key, int value){
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}
}
