/*
 * Supplies challenge groups to the jiu-jitsu game from six lists split by difficulty and by
 * whether a group matches a bear animation. A valid animationID returns the animation group at
 * that index. Otherwise a random plain group is drawn, avoiding groups that share a challenge with
 * recently shown ones. The chosen group is randomly flipped on each axis when allowed, and each
 * challenge in it is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class JudoMatchSettings : MonoBehaviour {

    public bool randomizeOrder;
    public List<ChallengeGroup> easyChallenges;
    public List<ChallengeGroup> easyAnimationChallenges;
    public List<ChallengeGroup> mediumChallenges;
    public List<ChallengeGroup> mediumAnimationChallenges;
    public List<ChallengeGroup> hardChallenges;
    public List<ChallengeGroup> hardAnimationChallenges;

    public ChallengeGroup Override;
    public bool DebugOverride;

    private int currentID;

    /// <summary>
    /// Plain groups drawn since the last animation group; AreChallengesEqual compares entries by
    /// shared Challenge objects.
    /// </summary>
    private List<ChallengeGroup> alreadyShowedGroups; 

    void Awake()
    {
        ResetOrder();
        alreadyShowedGroups = new List<ChallengeGroup>();
    }

    public void ResetOrder()
    {
        currentID = 0;
        if (randomizeOrder)
        {
            // Sorting by a fresh Guid per element gives a random permutation; each list is
            // replaced by a new List.
            easyChallenges = easyChallenges.OrderBy(a => System.Guid.NewGuid()).ToList();
            mediumChallenges = mediumChallenges.OrderBy(a => System.Guid.NewGuid()).ToList();
            hardChallenges = hardChallenges.OrderBy(a => System.Guid.NewGuid()).ToList();

            easyAnimationChallenges = easyAnimationChallenges.OrderBy(a => System.Guid.NewGuid()).ToList();
            mediumAnimationChallenges = mediumAnimationChallenges.OrderBy(a => System.Guid.NewGuid()).ToList();
            hardAnimationChallenges = hardAnimationChallenges.OrderBy(a => System.Guid.NewGuid()).ToList();
        }
    }

    public ChallengeGroup GetNextChallengeGroup(int difficulty, int animationID = -1)
    {
        ChallengeGroup chGrp = null;
        List<ChallengeGroup> animCGs = null;
        List<ChallengeGroup> challenges = null;
        string debug = string.Empty;

        switch(difficulty)
        {
            case 0:
                animCGs = easyAnimationChallenges;
                challenges = easyChallenges;
                debug = "easy ";
                break;
            case 1:
                animCGs = mediumAnimationChallenges;
                challenges = mediumChallenges;
                debug = "medium ";
                break;
            // Covers 2 and any other value; each call is a coin flip between the hard and medium
            // lists.
            default:
                if (Random.value > 0.5f)
                {
                    animCGs = hardAnimationChallenges;
                    challenges = hardChallenges;
                    debug = "hard ";
                }
                else
                {
                    animCGs = mediumAnimationChallenges;
                    challenges = mediumChallenges;
                    debug = "medium ";
                }
                break;
        }
        // An ID outside the animation list falls through to a random plain group.
        if (animationID >= 0 && animationID < animCGs.Count)
        {
            int cycles = 0;
            // Prevent an infinite loop that will crash on low memory phones
            while(AlreadyShowedChallenge(chGrp) && cycles < 10)
            {
                cycles++;
                chGrp = animCGs[animationID];
                debug += "anim " + animationID;
            }
            // Clearing the history at the animation group lets the next cycle reuse plain groups.
            alreadyShowedGroups.Clear();
        }
        else
        {
            int cycles = 0;
            // Prevent an infinite loop that will crash on low memory phones
            while ((AlreadyShowedChallenge(chGrp) || (animationID >= 0 && animationID < animCGs.Count && AreChallengesEqual(chGrp, animCGs[animationID]))) && cycles < 10)
            {
                cycles ++;
                int idx = Random.Range(0, challenges.Count);
                chGrp = challenges[idx];
                debug += idx + "";
            }
            // Recorded even when the 10-draw cap ended the search.
            alreadyShowedGroups.Add(chGrp);
        }

        // The override replaces the choice after the history has been updated.
        if(DebugOverride && Override != null)
        {
            chGrp = Override;
        }
        bool isFlipped_X = false;
        bool isFlipped_Y = false;

        // Each axis flips independently with 50% probability, and only for groups with allowFlip.
        if(chGrp.allowFlip)
        {
            if(Random.value < 0.5f)
            {
                isFlipped_X = true;
            }
        }
        if (chGrp.allowFlip)
        {
            if (Random.value < 0.5f)
            {
                isFlipped_Y = true;
            }

        }

        for (int i = 0; i < chGrp.challenges.Count; i++)
        {
            // Debug for exception thrown when missing a challenge
            if (chGrp.challenges[i] == null)
                Debug.Log("Found a missing challenge in group " + debug + " (" + i + ")");

            chGrp.challenges[i].Show(isFlipped_X, isFlipped_Y);
        }
        currentID++;

        return chGrp;
    }

    /// <summary>
    /// Returning true for null makes each search loop draw at least once.
    /// </summary>
    private bool AlreadyShowedChallenge(ChallengeGroup a)
    {
        if (a == null)
            return true;

        foreach (ChallengeGroup b in alreadyShowedGroups)
        {
            if (AreChallengesEqual(a, b))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Two groups match if they share at least one Challenge reference. Two nulls match, and an
    /// empty group matches nothing.
    /// </summary>
    private bool AreChallengesEqual(ChallengeGroup a, ChallengeGroup b)
    {
        if (a == null && b == null)
            return true;

        if (a == null || b == null)
            return false;
        
        foreach(Challenge c in a.challenges)
        {
            if (b.challenges.Contains(c))
            {
                return true;
            }
        }

        return false;
    }
}
