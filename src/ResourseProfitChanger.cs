using UnityEngine;

/// <summary>
/// Изменчик формулы, 
/// нужен для добавления доходности конкретному ресурсу
/// вызывает изменение формулы дохода
/// </summary>
public class ResourseProfitChanger : MonoBehaviour {

	public Sprite Resourse;

	// добавляем бонус
	public void AddBonusIncomeResource(int count)
	{
		game.CLevelController.Instance.addBonusIncomeResource(Resourse,count);
	}
	public void AddBonusIncomePercent(int persent)
	{
		game.CLevelController.Instance.addBonusIncomeResourcePercent(Resourse,persent);
	}
}
