/*
 * Sets the jiu-jitsu scene's shop decorations. Start puts every decoration in its default state:
 * animals and throwing stars hidden, the bear material at saturation and brightness 0.5, and
 * leaves stopped. It then calls the base LoopThroughItems. ReplaceGameElements maps an item's
 * price tier to one decoration.
 */
using UnityEngine;

public class JudoShopControl : ShopControlBase
{
    public SpriteRenderer Icebear;
    public ParticleSystem Leaves;
    public Transform SmallAnimals;
    public Transform LargeAnimals;
    public Transform throwingStars;

    void Start()
    {
        //Check items to see what to enable
        SmallAnimals.gameObject.SetActive(false);
        LargeAnimals.gameObject.SetActive(false);
        throwingStars.gameObject.SetActive(false);
        Icebear.material.SetFloat("_Saturation", 0.5f);
        Icebear.material.SetFloat("_Brightness", 0.5f);
        Leaves.Stop();

        LoopThroughItems();
    }

    /// <summary>
    /// Each tier switches on one element; Silver sets the bear's material to saturation 0 and
    /// brightness 0.44. Tiers not listed change nothing.
    /// </summary>
    public override void ReplaceGameElements(ItemData itemData)
    {
        switch (itemData.priceType)
        {
            case PriceType.Normal:
                Leaves.Play();
                break;

            case PriceType.Bronze:
                throwingStars.gameObject.SetActive(true);
                break;
            case PriceType.Silver:
                Icebear.material.SetFloat("_Saturation", 0f);
                Icebear.material.SetFloat("_Brightness", 0.44f);
                break;

            case PriceType.Gold:
                SmallAnimals.gameObject.SetActive(true);
                break;
            case PriceType.Platinum:
                LargeAnimals.gameObject.SetActive(true);
                break;
        }
        }
}
