/*
 * Tells the payoff a goal was scored when an object tagged Football enters this trigger.
 */
using UnityEngine;

public class ScoreGoalCollider : MonoBehaviour
{
    public FootballPayoff payoff;
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag == "Football")
        {
            payoff.GoalScored();
        }
    }
}
