// Maps a die face (1-6) to its side.
public delegate GenericDiceSide DiceToSide(int face);
