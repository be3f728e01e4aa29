/*
 * Static helpers for uniform and weighted random choice, Unix-second time arithmetic and direction
 * lookup in a fixed 73-entry Vector3 table. The random helpers draw from UnityEngine.Random, and
 * the time helpers compare against DateTime.Now, so their results change from call to call.
 * GetRemainUnixTime builds on GetUnixTimeNow, and values from GetUnixTimeNow convert back through
 * GetDateTimeFromUnixTime.
 */
using UnityEngine;
using System;

public class Help
{
	//angle : 초기 기준 벡터(0,1,0) 으로 부터 5도 간격으로 cos, sin
	private static Vector3[] kSpherePosPer5Angle = {
                                                                new Vector3(0f, 1f, 0f), new Vector3(0.0872f, 0.9962f, 0.1f), new Vector3(0.1736f, 0.9848f, 0.2f), new Vector3(0.2588f, 0.9659f, 0.3f), new Vector3(0.342f, 0.9397f, 0.4f),
                                                                new Vector3(0.4226f, 0.9063f, 0.5f), new Vector3(0.5f, 0.866f, 0.6f), new Vector3(0.5736f, 0.8192f, 0.7f), new Vector3(0.6428f, 0.766f, 0.8f), new Vector3(0.7071f, 0.7071f, 0.9f),
                                                                new Vector3(0.766f, 0.6428f, 0.1f), new Vector3(0.8192f, 0.5736f, 0.11f), new Vector3(0.866f, 0.5f, 0.12f), new Vector3(0.9063f, 0.4226f, 0.13f), new Vector3(0.9397f, 0.342f, 0.14f),
                                                                new Vector3(0.9659f, 0.2588f, 0.15f), new Vector3(0.9848f, 0.1736f, 0.16f), new Vector3(0.9962f, 0.0872f, 0.17f), new Vector3(1f, 0f, 0.18f), new Vector3(0.9962f, -0.0872f, 0.19f),
                                                                new Vector3(0.9848f, -0.1736f, 0.2f), new Vector3(0.9659f, -0.2588f, 0.21f), new Vector3(0.9397f, -0.342f, 0.22f), new Vector3(0.9063f, -0.4226f, 0.23f), new Vector3(0.866f, -0.5f, 0.24f),
                                                                new Vector3(0.8192f, -0.5736f, 0.25f), new Vector3(0.766f, -0.6428f, 0.26f), new Vector3(0.7071f, -0.7071f, 0.27f), new Vector3(0.6428f, -0.766f, 0.28f), new Vector3(0.5736f, -0.8192f, 0.29f),
                                                                new Vector3(0.5f, -0.866f, 0.3f), new Vector3(0.4226f, -0.9063f, 0.31f), new Vector3(0.342f, -0.9397f, 0.32f), new Vector3(0.2588f, -0.9659f, 0.33f), new Vector3(0.1736f, -0.9848f, 0.34f),
                                                                new Vector3(0.0872f, -0.9962f, 0.35f), new Vector3(0f, -1f, 0.36f), new Vector3(-0.0872f, -0.9962f, 0.37f), new Vector3(-0.1736f, -0.9848f, 0.38f), new Vector3(-0.2588f, -0.9659f, 0.39f),
                                                                new Vector3(-0.342f, -0.9397f, 0.4f), new Vector3(-0.4226f, -0.9063f, 0.41f), new Vector3(-0.5f, -0.866f, 0.42f), new Vector3(-0.5736f, -0.8192f, 0.43f), new Vector3(-0.6428f, -0.766f, 0.44f),
                                                                new Vector3(-0.7071f, -0.7071f, 0.45f), new Vector3(-0.766f, -0.6428f, 0.46f), new Vector3(-0.8192f, -0.5736f, 0.47f), new Vector3(-0.866f, -0.5f, 0.48f), new Vector3(-0.9063f, -0.4226f, 0.49f),
                                                                new Vector3(-0.9397f, -0.342f, 0.5f), new Vector3(-0.9659f, -0.2588f, 0.51f), new Vector3(-0.9848f, -0.1736f, 0.52f), new Vector3(-0.9962f, -0.0872f, 0.53f), new Vector3(-1f, 0f, 0.54f),
                                                                new Vector3(-0.9962f, 0.0872f, 0.55f), new Vector3(-0.9848f, 0.1736f, 0.56f), new Vector3(-0.9659f, 0.2588f, 0.57f), new Vector3(-0.9397f, 0.342f, 0.58f), new Vector3(-0.9063f, 0.4226f, 0.59f),
                                                                new Vector3(-0.866f, 0.5f, 0.6f), new Vector3(-0.8192f, 0.5736f, 0.61f), new Vector3(-0.766f, 0.6428f, 0.62f), new Vector3(-0.7071f, 0.7071f, 0.63f), new Vector3(-0.6428f, 0.766f, 0.64f),
                                                                new Vector3(-0.5736f, 0.8192f, 0.65f), new Vector3(-0.5f, 0.866f, 0.66f), new Vector3(-0.4226f, 0.9063f, 0.67f), new Vector3(-0.342f, 0.9397f, 0.68f), new Vector3(-0.2588f, 0.9659f, 0.69f),
                                                                new Vector3(-0.1736f, 0.9848f, 0.7f), new Vector3(-0.0872f, 0.9962f, 0.71f), new Vector3(0f, 1f, 0.72f)
                                                      };

	//array shuffle
	public static void ShuffleArray<T>(T[] array)
	{
		// Fisher–Yates shuffle in place: Random.Range with int bounds excludes the upper bound, so
		// each position i swaps with a random index from i to the end, possibly itself. An empty
		// array is left as is.
		for (int i = 0; i < array.Length; ++i)
		{
			int randIndex = UnityEngine.Random.Range(i, array.Length);
			T temp = array[randIndex];
			array[randIndex] = array[i];
			array[i] = temp;
		}
	}

	//주어진 prob 만을 통하여 index 얻기.
	public static int GetRandomProbIndex(int[] probArray)
	{
		// Weighted pick: the weights are summed, a number from 0 to total minus 1 is drawn, and
		// the first index whose running sum exceeds it wins. Example {1, 3, 6}: total 10, a draw
		// of 0 gives index 0, 1 to 3 give 1, 4 to 9 give 2. A zero weight is never chosen, and an
		// empty array or all-zero weights return -1.
		int totalWeight = 0;

		foreach (int prob in probArray)
		{
			totalWeight += prob;
		}

		int randomWeight = UnityEngine.Random.Range(0, totalWeight);
		int sum = 0;

		for (int i = 0; i < probArray.Length; ++i)
		{
			sum += probArray[i];

			if (randomWeight < sum)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Same selection as the int overload, reading each weight through SecInt.Data.
	/// </summary>
	public static int GetRandomProbIndex(SecInt[] probArray)
	{
		int totalWeight = 0;

		foreach (SecInt prob in probArray)
		{
			totalWeight += prob.Data;
		}

		int randomWeight = UnityEngine.Random.Range(0, totalWeight);
		int sum = 0;

		for (int i = 0; i < probArray.Length; ++i)
		{
			sum += probArray[i].Data;

			if (randomWeight < sum)
			{
				return i;
			}
		}

		return -1;
	}

	//unix time 을 구하는 방법
	public static int GetUnixTimeNow()
	{
		// Seconds since the Unix epoch, measured from the local clock DateTime.Now and truncated
		// to int.
		DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		return (int)(DateTime.Now - start).TotalSeconds;
	}

	public static DateTime GetDateTimeFromUnixTime(int time)
	{
		DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		// Inverse of GetUnixTimeNow: adds the seconds to the epoch, and the result's Kind is
		// Unspecified.
		start = start.AddSeconds(time);
		return start;
	}

	/// <summary>
	/// 리셋시간동안 time 의 잔여시간.
	/// 시간 초단위로 표시해주는 함수임.
	/// </summary>
	public static int GetRemainUnixTime(int resetTime, int lastSetTime)
	{
		//resetTime 동안 time 이 설정되었으므로, time 만을 보고 잔여 시간을 판단할 수 없다.
		//남은 시간을 구해서 판단해야 한다.
		if (resetTime <= 0) return 0;

		// Example: resetTime 600 with lastSetTime 250 seconds ago gives passTime 250 and 350
		// remaining; once 600 or more seconds have passed the result stays 0.
		int curTime = Help.GetUnixTimeNow();
		int passTime = curTime - lastSetTime; //지나간 시간.
		int remainTime = resetTime - passTime;

		if (remainTime <= 0)
		{
			return 0;
		}

		return remainTime;
	}

	/// <summary>
	/// Splits seconds into whole days, hours and minutes, dropping fractions and leftover seconds.
	/// Example 90061: days 1, hours 3661 / 3600 = 1, minutes 61 / 60 = 1.
	/// </summary>
	public static void GetLeftTime(float time, out int days, out int hours, out int minutes)
	{
		days = (int)time / 86400;
		hours = ((int)time % 86400) / 3600;
		minutes = ((int)time % 3600) / 60;
	}

	/// <summary>
	/// Returns the seconds left until endTime, or 0 when the current time is before startTime or at
	/// or after endTime.
	/// </summary>
	public static float GetLeftTime(DateTime startTime, DateTime endTime)
	{
		//currentTime - startTime < 0.f 이면 return 0.f;
		//endTime - currentTime <= 0.f 이면 return 0.f;

		TimeSpan span = DateTime.Now - startTime;

		if ((float)span.TotalSeconds < 0f)
		{
			return 0f;
		}

		span = endTime - DateTime.Now;

		if ((float)span.TotalSeconds <= 0f) //음수 거나 0 일 경우 만료 된 날짜.
		{
			return 0f;
		}

		return (float)span.TotalSeconds;
	}

	//angle : + : 왼쪽, - : 오른쪽
	public static Vector3 GetSpherePosPer5Angle(int angle)
	{
		// Each table entry covers a bucket of 5; integer division truncates toward zero, and
		// negative indices wrap by 72. Example: 12 gives index 2, -10 gives -2 + 72 = 70, and 360
		// gives 72, the last entry. Valid input runs from -364 to 364.
		int index = angle / 5;
		if (index < 0) index += 72;
		return kSpherePosPer5Angle[index];
	}
}
