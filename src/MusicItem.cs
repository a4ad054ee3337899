/*
 * Holds one song's timing data as integer lists, serialized to and from JSON with JsonUtility, and
 * computes a reward total from its beat lists.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MusicItem {
    public int id;
    public string title;
    public int endTime;
    public string musicUrl;
    public List<int> primarryStarterBeat;
    public List<int> secondryStarterBeat;
    public List<int> doubleLongBeatList;
    public List<int> longBeatList;
    public List<int> base1List;
    public List<int> base2List;
    public List<int> base3List;
    public List<int> beatList;
    public List<int> changeColorSlowList;
    public List<int> changeColorFastList;
    
    /// <summary>
    /// Each beat counts 2. Long-beat and double-long lists are read as start/end pairs divided by
    /// 1000, with every whole 0.3 of span counting 2 or 4. Example: the pair 61676, 64766 spans
    /// 3.09, giving 10 steps and 20.
    /// </summary>
    public int getMinCrownReward() {
        int minCrownReward = 0;

        if (this.beatList != null && this.beatList.Count >= 1) {
            minCrownReward += this.beatList.Count * 2;
        }
        if (this.longBeatList != null && this.longBeatList.Count >= 2) {
            for (int i = 0; i < this.longBeatList.Count; i += 2) {
                var holdSteps = (int)((this.longBeatList[i + 1] / 1000f - this.longBeatList[i] / 1000f) / 0.3f);
                minCrownReward += holdSteps * 2;
            }
        }
        if (this.doubleLongBeatList != null && this.doubleLongBeatList.Count >= 2) {
            for (int i = 0; i < this.doubleLongBeatList.Count; i += 2) {
                var holdSteps = (int)((this.doubleLongBeatList[i + 1] / 1000f - this.doubleLongBeatList[i] / 1000f) / 0.3f);
                minCrownReward += holdSteps * 4;
            }
        }
        return minCrownReward;
    }

    public string getJsonString() {
        return JsonUtility.ToJson(this);
    }
}
