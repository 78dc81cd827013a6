/*
 * Picks a time-of-day weather from the local clock hour and uses it to choose a background name
 * suffix and a list of cloud start positions. Each public method reads the clock again, so a
 * length from GetListLength and later GetCloudStartPos calls refer to the same list only while the
 * hour stays in one weather period.
 */
using System.Collections.Generic;
using System;
using ENUM;
using UnityEngine;
using ElneRo;

public class WeatherManager : MonoBehaviourSingleton<WeatherManager>
{
	/// <summary>
	/// Cloud start positions per weather. EarlyMorning has five entries, DayTime seven, and Duck
	/// and Night share the same seven values.
	/// </summary>
	private Dictionary<Weather, List<Vector3>> m_cloudStartPos_list = new Dictionary<Weather, List<Vector3>>
	{
		{
			Weather.EarlyMorning,
			new List<Vector3>
		    {
				new Vector3(-280f, 32f, 0f),
				new Vector3(-181f, 117f, 0f),
				new Vector3(261f, 0f, 0f),
				new Vector3(312f, 230f, 0f),
				new Vector3(0, 0, 0f)
			}
		},
		{
			Weather.DayTime,
			new List<Vector3>
		    {
			    new Vector3(-26f, 3f, 0f),
			    new Vector3(56f, 196f, 0f),
			    new Vector3(31f, 0f, 0f),
			    new Vector3(312f, 50f, 0f),
			    new Vector3(376f, 116f, 0f),
			    new Vector3(-307f, 83f, 0f),
			    new Vector3(-447f, 155f, 0f)
		    }
		},
		{
		    Weather.Duck,
		    new List<Vector3>
		    {
		        new Vector3(0f, -3f, 0f),
		        new Vector3(-314f, 24f, 0f),
		        new Vector3(-315f, 310f, 0f),
		        new Vector3(463f, 22f, 0f),
		        new Vector3(448f, 183f, 0f),
		        new Vector3(189f, 164f, 0f),
		        new Vector3(174f, 18f, 0f)
		    }
		},
		{
		    Weather.Night,
		    new List<Vector3>
		    {
		        new Vector3(0f, -3f, 0f),
		        new Vector3(-314f, 24f, 0f),
		        new Vector3(-315f, 310f, 0f),
		        new Vector3(463f, 22f, 0f),
		        new Vector3(448f, 183f, 0f),
		        new Vector3(189f, 164f, 0f),
		        new Vector3(174f, 18f, 0f)
		    }
		}
	};

    public Weather GetNowWeather()
    {
        int nowTime = DateTime.Now.Hour;
        // Hours 4 through 15 all give DayTime, so EarlyMorning is never returned here.
        if (nowTime >= 4 && nowTime < 7)      return Weather.DayTime;
        else if (nowTime >= 7 && nowTime < 16) return Weather.DayTime;
        else if (nowTime >= 16 && nowTime < 20) return Weather.Duck;
        else if (nowTime >= 20 && nowTime < 24) return Weather.Night;
        // Hours 0 to 3 reach this line and count as Night.
        return Weather.Night;
    }

    public string GetBgNameByWeather(string _oldName)
    {
        switch (GetNowWeather())
        {
            case Weather.EarlyMorning:  return _oldName;
            case Weather.DayTime:       return _oldName;
            // At 17:00, for example, "sky" becomes "sky_dusk", and at 22:00 the Night case gives
            // "sky_night".
            case Weather.Duck:      return _oldName + "_dusk";
            case Weather.Night:         return _oldName + "_night";
        }

        return _oldName;
    }

    public int GetListLength()
    {
        // At 10:00 this is the DayTime list, so the count is 7.
        return m_cloudStartPos_list[GetNowWeather()].Count;
    }

	public UnityEngine.Vector3 GetCloudStartPos(int _index)
    {
        // The index must be below the current list's count, or the list indexer throws
        // ArgumentOutOfRangeException.
        return m_cloudStartPos_list[GetNowWeather()][_index];
    }
}
