/*
 * An enemy card with combat stats and reveal and auto-attack flags. Its size tests drive the
 * activity icon and the message name.
 */
using System;
using UnityEngine;

public class Enemy : Card {
	public int attack;
	public int defense;
	public int special;
	public bool isRevealed;
	public bool autoAttack;

	public Enemy() : base() {}

	public Enemy(Enemy other) : base(other) {
		this.attack = other.attack;
		this.defense = other.defense;
		this.special = other.special;
		this.isRevealed = other.isRevealed;
		this.autoAttack = other.autoAttack;
	}

	public static bool isBig(Type type) {
		// Needs both the Enemy and Big bits, so a non-enemy type carrying Big gives false.
		return (type & Type.EnemyBig) == Type.EnemyBig;
	}

	public bool isBig() {
		return isBig(this.type);
	}
	
	public static bool isMedium(Type type) {
		return (type & Type.EnemyMedium) == Type.EnemyMedium;
	}
	
	public bool isMedium() {
		return isMedium(this.type);
	}
	
	public static bool isSmall(Type type) {
		return (type & Type.EnemySmall) == Type.EnemySmall;
	}
	
	public bool isSmall() {
		return isSmall(this.type);
	}

	public bool isBeforeAction() {
		return this.drawTask != null;
	}

	public override void Reset() {
		// attack, defense and special are kept; only the reveal and auto-attack flags are cleared.
		base.Reset();
		this.isRevealed = false;
		this.autoAttack = false;
	}

	public string getActivityIcon() {
		// Anything not big or medium, including a type with no size, gets the bronze icon.
		return isBig(this.type) ? "Activity-Enemy-Gold" : (isMedium(this.type) ? "Activity-Enemy-Silver" : "Activity-Enemy-Bronze");
	}

	public static string getMsgName(Type type) {
		// Unlike the icon, a type with no size gives an empty string.
		return isBig(type) ? "Big" : (isMedium(type) ? "Medium" : (isSmall(type) ? "Small" : string.Empty));
	}

	public override Card Clone() {
		return new Enemy(this);
	}
}
