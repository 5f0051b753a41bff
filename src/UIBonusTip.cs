/// <summary>
/// A start bonus offered on the bonus tip panel after losses; it behaves as on the start panel.
/// </summary>
public class UIBonusTip : UIBonus
{
}
