/*
 * Declares read-only row types for config tables covering buff effects, bullets, models, skill
 * effects and skill parameters. Each row type is paired with a helper class that derives from
 * ICfgHelper, taking the helper itself and the row type as arguments. Every field is readonly, and
 * none is assigned inside these classes.
 */
namespace Cfg
{
	public class buffEffect {
		public readonly int id;
		public readonly int type;
		public readonly int effectType;
		public readonly string prefab;
		public readonly float duration;
		public readonly float affectInterval;
		public readonly string bindPoint;
		public readonly int damageid;
	}

	/// <summary>
	/// The body is empty, so all behaviour comes from the generic base, which is given this helper
	/// and the buffEffect row type.
	/// </summary>
	public class buffEffectHelper : ICfgHelper<buffEffectHelper, buffEffect> {
	}

	public class bullet {
		public readonly int id;
		public readonly string prefab;
		public readonly int type;
		public readonly int num;
		public readonly float spawnInterval;
		public readonly int flightPath;
		public readonly float flightSpeed;
		public readonly float explosionDelay;
		public readonly string explosionEffect;
		public readonly float damageRange;
		public readonly int targetNum;
		public readonly int damageid;
	}

	public class bulletHelper : ICfgHelper<bulletHelper, bullet> {
	}

	public class model {
		public readonly int id;
		public readonly string prefab;
		public readonly string action1;
		/// <summary>
		/// Each action name is followed by its own float hit value. The same pattern holds for all
		/// four actions.
		/// </summary>
		public readonly float action1Hit;
		public readonly string action2;
		public readonly float action2Hit;
		public readonly string action3;
		public readonly float action3Hit;
		public readonly string action4;
		public readonly float action4Hit;
	}

	public class modelHelper : ICfgHelper<modelHelper, model> {
	}

	public class skillEffect {
		public readonly int id;
		public readonly string skillAction;
		public readonly int effectType;
		public readonly string castingEffect;
		public readonly string castingBindPoint;
		public readonly float castingEffectDelay;
		public readonly string targetEffect;
		public readonly float targetEffectDelay;
		public readonly int damageid;
		public readonly int bulletid;
		public readonly int buffID;
		public readonly float distance;
		/// <summary>
		/// targetType is declared float here, while the other type fields in these rows are int.
		/// </summary>
		public readonly float targetType;
		public readonly float targetRange;
		public readonly float targetRangeParam;
		public readonly int targetNum;
		public readonly string hitEffect;
		public readonly int nextSkill;
	}

	public class skillEffectHelper : ICfgHelper<skillEffectHelper, skillEffect> {
	}

	public class skillParams {
		public readonly int id;
		public readonly int level;
		public readonly float param1;
		public readonly float param2;
		public readonly float param3;
		public readonly float param4;
		/// <summary>
		/// formulaFile is the only string field in this row; the four param fields are floats.
		/// </summary>
		public readonly string formulaFile;
	}

	public class skillParamsHelper : ICfgHelper<skillParamsHelper, skillParams> {
	}
}
