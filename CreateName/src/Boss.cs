/*
 * Static number helpers: NormalDistribution fills an array with clamped, normally distributed
 * ints, and GetE and GetD return the mean and population variance of an array.
 */
using UnityEngine;

public class Boss : MonoBehaviour {
	//正太函数，返回题目id任像范围
	public static int[] NormalDistribution(int count, int max) //generate normal
	{
		System.Random random = new System.Random();
		int[] picture = new int[count];

		double x = 0, y = 0, s = 0, z2 = 0, z1 = 0;
		for (int m = 0; m < count; m += 2)
		{
			x = 0; y = 0; s = 0; z2 = 0; z1 = 0;
			// Polar method: a point outside the unit circle or at the origin is drawn again,
			// because log(s)/s needs 0 < s ≤ 1.
			while (s > 1 || s == 0)
			{
				x = 2 * random.NextDouble() - 1;
				y = 2 * random.NextDouble() - 1;
				s = System.Math.Pow(x, 2) + System.Math.Pow(y, 2);
			}
			z1 = System.Math.Sqrt(-2 * System.Math.Log(s) / s) * x;
			z2 = System.Math.Sqrt(-2 * System.Math.Log(s) / s) * y;
			// The absolute value is scaled by max/2, so z 0.5 with max 100 gives 25. Values at or
			// below 1 become 3, and values above 98 become 98.
			z1 = z1 < 0 ? -z1 * max / 2 : z1 * max / 2;
			z2 = z2 < 0 ? -z2 * max / 2 : z2 * max / 2;
			if (z1 <= 1)
			{
				z1 = 3;
			}
			else if (z1 > max - 2)
			{
				z1 = max - 2;
			}
			if (z2 <= 1)
			{
				z2 = 3;
			}
			else if (z2 > max - 2)
			{
				z2 = max - 2;
			}
			picture[m] = (int)z1;
			// With an odd count, the second value of the last pair is dropped.
			if (m + 1 < picture.Length)
			{
				picture[m + 1] = (int)z2;
			}

		}
		return picture;
	}
	
	//求期望值//E(x) =Σxp(x)即变量值乘以其概率的总和
	private static double GetE(double[] arr)
	{

		double E;
		double EA = 0;
		for (int i = 0; i < arr.Length; i++)
		{
			EA += arr[i];
		}
		E = EA / arr.Length;
		return E;
	}

	//求方差
	//方差有两个意义，1）当前值偏离均值都情况，方差越大偏离越大；2）方差越大说明数据抖动越大
	private static double GetD(double[] arr, double teste)
	{
		double D = 0;
		for (int i = 0; i < arr.Length; i++)
		{
			D += System.Math.Pow(arr[i] - teste, 2);
		}
		return D / arr.Length;
	}
}
