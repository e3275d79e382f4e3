using Assets.Scripts.System;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.UI.Panel.Credits
{
	/// <summary>
	/// Панель окна "Авторы".
	/// </summary>
	public class Credits : ObjectPanel
	{
		#region ### ВНУТРЕННИЙ ИНТЕРФЕЙС ###

		#region ### ПУБЛИЧНЫЕ МЕТОДЫ ###

		/// <summary>
		/// Инициализирует панель окна "Авторы".
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
		}
		/// <summary>
		/// Закрыть кредиты.
		/// </summary>
		public void OnButtonClose()
		{
			// Closing goes through the event holder rather than calling Close directly.
			Singleton<ApplicationContainer>.Instance.EventHolder.OnClosePanel(this);
		}

		#endregion

		#endregion
	}
}
