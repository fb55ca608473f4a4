/// <summary>
/// Immutable record pairing a victim ID with the attacker and victim animation names; the copy
/// constructor duplicates a template field by field.
/// </summary>
public class SpecialKillData {

	public string victimID { get; private set; }
	public string attackerAnimation { get; private set; }
	public string victimAnimation { get; private set; }

	public SpecialKillData(SpecialKillData template) {
		victimID = template.victimID;
		attackerAnimation = template.attackerAnimation;
		victimAnimation = template.victimAnimation;
	} 

	public SpecialKillData(string _victimID, string _attackerAnimation, string _victimAnimation) {
		victimID = _victimID;
		attackerAnimation = _attackerAnimation;
		victimAnimation = _victimAnimation;
	}
}
