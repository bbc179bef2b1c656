using UnityEngine;

	public class BMT 
	{
		public BMT()
		{
		}

		/// <summary>
		/// Marsaglia polar sampling: draws a point in the unit disc and scales it; after 20
		/// rejected draws it returns Vector2.zero.
		/// </summary>
		public static Vector2 BoxMullerTransform()
		{
			bool foundVector = false; //цикл найден\не найден
			int attemptCounter = 0;   //счетчик попыток
			
			Vector2 resultVector = Vector2.zero;

			while(!foundVector && attemptCounter < 20)
			{
				attemptCounter++;

				float U1 = Random.Range(-1f, 1f); //генерируем 2 значения в нужном диапазоне
				float U2 = Random.Range(-1f, 1f);
				float finalRadius = U1*U1+U2*U2; //final radius for cycle method from https://en.wikipedia.org/wiki/Marsaglia_polar_method

				
				if(finalRadius > 1 || finalRadius == 0) //если не попадают в диапазон
				{
					continue;
				}

				// The -0.125 factor, in place of -2, shrinks the spread so that few samples need
				// clamping.
				float r = Mathf.Sqrt(-0.125f * Mathf.Log(finalRadius) / finalRadius); //scale factor for the polar form of the Box-Muller method

				
				// Both components are clamped to [-1, 1], so rare large samples sit on the edge.
				resultVector = new Vector2(Mathf.Clamp(U1 * r, -1f, 1f), Mathf.Clamp(U2 * r, -1f, 1f));//приводим к диапазону [-1; 1] и заполняем вектор
				return resultVector;
			}			
			return resultVector;
		}
	}
