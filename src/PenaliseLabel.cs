using UnityEngine;

/// <summary>
/// Shows the seconds lost when a target walks off; it rises and removes itself through the
/// PointsLabel beside it.
/// </summary>
public class PenaliseLabel : MonoBehaviour {
	public void Initialise(int penalty, bool goingLeft)
	{
		GetComponent<PointsLabel>().Initialise(-penalty, 1);
	}
}
