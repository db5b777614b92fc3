//полка, на которую встаёт бонусный текст
public enum BonusTextKinds {
	btTrick,	//трюки, слева
	btBonus		//бонусы, справа
}

//цвет трюка по его уровню
public enum BonusTextColors {
	/// <summary>
	/// The plain colour; the other three rise with trick level.
	/// </summary>
	btcDefault,
	btcBronze,
	btcSilver,
	btcGold
}
