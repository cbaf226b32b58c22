/// <summary>
/// Traits of a bearer (BearerData.Traits) and of a node's bearer (NodeData.bearerTrait). Names
/// are read from the bearer sheets, so members are only added at the end.
/// </summary>
public enum TraitType
{
	None,
	Invalid,
	UNSELECTED,
	male,
	Human,
	Halfling,
	Magic,
	MagicMonster,
	MagicOther,
	Meetable,
	PROCEEDURAL,
	commoner,
	peasant,
	unique_name,
	unique_title,
	achievements_when_met,
	CAN_BREED_ANIMALS,
	CAN_CAST_MAGIC,
	CAN_SEE_ASTRAL,
	DIURNAL,
	EvilLutistan,
	PartyTwo,
	PartyThree,
	RevealedWoman,
}
