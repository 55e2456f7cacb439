using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// The content of a tutorial stage, on its root. Once shown, it makes Target the enemy; the stage
    /// is done when a shot hits the target or, when the character carries a grenade, when a tap has
    /// thrown it. On the way it asks for a reload when an empty clip is fired, tells when the clip is
    /// full and asks for a shot after reloading. The last stage ends with the finish caption.
    /// </summary>
    internal sealed class TutorialStage : MonoBehaviour
    {
        public GameObject Target;

        private TutorialSceneLogic _tutorial;
        private HealthManager _targetHealth;
        private float _targetHP;
        private bool _reloaded;

        void OnEnable()
        {
            _tutorial = FindObjectOfType<TutorialSceneLogic>();
            _tutorial.SetEnemy(Target);
            _targetHealth = Target.GetComponent<HealthManager>();
            _targetHP = _targetHealth.HP;
            _reloaded = false;
        }

        void Update()
        {
            var weapon = _tutorial.CurrentWeapon;
            if (weapon == null || _tutorial.CanMoveToNextStage)
                return;

            bool tap = Input.GetMouseButtonDown(0);
            var grenade = weapon.player.GetComponent<GrenadePouchOffline>().Grenade;
            if (grenade != null)
            {
                if (grenade.IsUsed)
                    Done();
                else if (tap)
                    _tutorial.UseSecondaryWeapon();
            }
            else if (_targetHealth.HP < _targetHP)
                Done();
            else if (weapon.player.GetComponent<BattlePlayerControllerKeyboard>().IsInReloading)
            {
                _reloaded = true;
                if (weapon.CurrentBulletCount == weapon.clipCapacity)
                    _tutorial.SetCaption(_tutorial.ReloadEndCaption);
            }
            else if (weapon.CurrentBulletCount == 0)
            {
                if (tap)
                    _tutorial.SetCaption(_tutorial.NeedReloadCaption);
            }
            else if (_reloaded)
                _tutorial.SetCaption(_tutorial.ShootAgainCaption);
        }

        void Done()
        {
            _tutorial.CanMoveToNextStage = true;
            // The success caption shows within half a second; the finish caption follows it.
            if (_tutorial.StageContentRoots[_tutorial.StageContentRoots.Length - 1] == gameObject)
                Invoke("ShowFinish", 1f);
        }

        void ShowFinish()
        {
            _tutorial.SetCaption(_tutorial.TutorialFinishCaption);
        }
    }
}
