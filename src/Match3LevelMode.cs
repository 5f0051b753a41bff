/// <summary>
/// Lists the level modes, valued 0 through 9 in declared order, so reordering or inserting members
/// changes their integer values.
/// </summary>
public enum Match3LevelMode {
	Normal,
	Batle,
	Pyramid,
	Well,
	Sfinks,
	Totem,
	Beam,
	Rock,
	Pyramid2,
	IndiaMan
}
