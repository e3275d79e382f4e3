using Assets.Scripts.UI.Tools;

namespace Assets.Scripts.System.Tools
{
	/// <summary>
	/// Контейнер служебных объектов.
	/// </summary>
	public class UtilityContainer
	{
		/// <summary>
		/// Each helper is created once per container, and every property read returns that same
		/// instance.
		/// </summary>
		private BaseTransformAnimation m_baseTransformAnimation = new BaseTransformAnimation();
		private ExtensionVectorMath m_extensionVectorMath = new ExtensionVectorMath();
		private GeometricAnalysis m_geometricAnalysis = new GeometricAnalysis();

		#region ### ВНУТРЕННИЙ ИНТЕРФЕЙС ###

		#region ### СВОЙСТВА ###

		/// <summary>
		/// Базовые анимации трансформации объекта.
		/// </summary>
		public BaseTransformAnimation TransformAnimation
		{
			get
			{
				return this.m_baseTransformAnimation;
			}
		}

		/// <summary>
		/// Методы расширения векторной математики.
		/// </summary>
		public ExtensionVectorMath VectorMath
		{
			get
			{
				return this.m_extensionVectorMath;
			}
		}

		/// <summary>
		/// Анализ геометрии.
		/// </summary>
		public GeometricAnalysis GeometricAnalysis
		{
			get
			{
				return this.m_geometricAnalysis;
			}
		}

		#endregion

		#endregion
	}
}
