		/// <summary>
		/// Plain data holder with three public byte fields and an empty constructor.
		/// </summary>
		public class MiniItem {
			public byte type;
			public byte lvl;
			public byte classAbility;
			public MiniItem(){}
		}
