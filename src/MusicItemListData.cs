/*
 * Builds the song data for id 1 directly in code, with every timing list filled by hand.
 */
using System.Collections.Generic;

public static class MusicItemListData {
    public static MusicItem getTutorialMusic()
    {
        var musicItem = new MusicItem();

        musicItem.id = 1;
        musicItem.title = "بیست هزار آرزو - چاوشی";
        // endTime lies past the last long-beat end, 76650.
        musicItem.endTime = 78000;
        // Matches the Resources path LoadAsyncMusic uses for song 1.
        musicItem.musicUrl = "Musics/" + musicItem.id;
        // 65 ascending values; through getMinCrownReward they give 130.
        musicItem.beatList = new List<int>() {
7866,
10760,
11694,
14607,
15543,
16503,
17469,
18435,
19372,
20303,
21291,
22273,
23218,
24163,
25135,
26107,
27063,
28020,
30905,
31866,
32825,
33788,
34745,
35705,
36665,
37625,
38578,
39540,
40499,
41459,
42418,
43386,
44338,
45307,
46267,
46748,
47227,
47701,
48186,
48667,
49147,
49619,
50105,
50581,
51066,
51543,
52025,
52506,
52986,
53460,
53941,
54427,
54901,
55379,
55859,
56347,
56821,
57301,
57780,
58265,
58746,
59220,
59698,
60187,
60666
        };

        // Twelve values read as six start/end pairs; getMinCrownReward turns them into 10, 9, 4,
        // 4, 4 and 4 steps, 70 in all, so the song totals 200.
        musicItem.longBeatList = new List<int>()
        {
61676,
64766,
65507,
68389,
69348,
70788,
71269,
72716,
73199,
74639,
75175,
76650 };
        
        musicItem.doubleLongBeatList = new List<int>();
        // Holds the same 65 values as beatList.
        musicItem.base1List = new List<int>()
        {
7866,
10760,
11694,
14607,
15543,
16503,
17469,
18435,
19372,
20303,
21291,
22273,
23218,
24163,
25135,
26107,
27063,
28020,
30905,
31866,
32825,
33788,
34745,
35705,
36665,
37625,
38578,
39540,
40499,
41459,
42418,
43386,
44338,
45307,
46267,
46748,
47227,
47701,
48186,
48667,
49147,
49619,
50105,
50581,
51066,
51543,
52025,
52506,
52986,
53460,
53941,
54427,
54901,
55379,
55859,
56347,
56821,
57301,
57780,
58265,
58746,
59220,
59698,
60187,
60666 };

        musicItem.base2List = new List<int>();
        musicItem.base3List = new List<int>();
        
        musicItem.changeColorSlowList = new List<int>()
        {
30666,
46311,
61445,
        };
        musicItem.changeColorFastList = new List<int>();
        musicItem.primarryStarterBeat = new List<int>()
        {
2900,
3976,
5965,
6864 };
        musicItem.secondryStarterBeat = new List<int>();
        return musicItem;
    }
}
