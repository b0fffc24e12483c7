namespace Logic {}
namespace AsymFight {}
namespace Retransmission {}
namespace Assets.Scripts.Retransmission.Game.AI {}
namespace Assets.Scripts.BoardDisplay.BoardPlace {}
namespace Rule {}
