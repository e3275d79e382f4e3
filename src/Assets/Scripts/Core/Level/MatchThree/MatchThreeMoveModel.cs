using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree {
    /// <summary>
    /// Carries the data one item move needs, including the cells to restore if a swap yields no
    /// match.
    /// </summary>
    public class MatchThreeMoveModel {

        public MatchThreeMoveModel() {
        }

        //Данные необходимые для перемещения items
        public MatchThreeItem ItemToMove { get; set; }
        public float StartSpeed { get; set; }
        public Vector3 EndPosition { get; set; }
        public MatchThreeCell StartCell { get; set; } //Необходима для: 
                                                      //1) FallDown - присваевания текущей позиции ячейки пустой, когда item передвигается
                                                      //2) Swapa - при передвижении случае неудачного resivia
        public MatchThreeCell AcellAnalyz { get; set; } //Кэшмация для очистки после
        public MatchThreeCell BcellAnalyz { get; set; } //замены в случае неудачного матча


        public MatchThreeCell OneItemMatchCell { get; set; }
        public GameObject BombOnCell { get; set; }
        public GameObject RainbowOnCell { get; set; }

        public int StartColumn { get; set; }
        public int EndColumn { get; set; }

        public MatchThreeTile IceOnCell { get; set; }

        public MatchThreeCell EndCell { get; set; }

        public MatchThreeTile OreOnCell { get; set; }

        public GameObject BalloonOnCell { get; set; }
    }
}
