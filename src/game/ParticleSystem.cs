/*
 * パーティクル: sprites thrown across the screen (the fever bonus). Each moves by its speed and
 * turns by its spin (degrees) every frame, is drawn turned about its own point, and is gone
 * after LIFE_FRAMES. The type is the record of the pack the sprite is in, as
 * AppData.GetResourceManager takes it (9 resGame_).
 */
using java.util;
using kairo.unity.graphics;
using kairo.unity.ui;
using main;

namespace game
{
	public class ParticleSystem
	{
		public const int LIFE_FRAMES = 40;

		private class Particle
		{
			public int type_;
			public int seb_;
			public int x_;
			public int y_;
			public int vx_;
			public int vy_;
			public int angle_;
			public int spin_;
			public int frame_;
		}

		private static ParticleSystem instance_ = new ParticleSystem();

		private Vector<Particle> particles_;

		private ParticleSystem()
		{
			particles_ = new Vector<Particle>();
		}

		public static ParticleSystem GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			particles_.RemoveAllElements();
		}

		public void CreateParticle(int type, int seb, int x, int y, int vx, int vy, int angle, int spin)
		{
			particles_.Add(new Particle { type_ = type, seb_ = seb, x_ = x, y_ = y, vx_ = vx, vy_ = vy, angle_ = angle, spin_ = spin, frame_ = 0 });
		}

		public void Update()
		{
			for (int i = particles_.Size() - 1; i >= 0; i--) {
				Particle p = particles_.ElementAt(i);
				p.x_ += p.vx_;
				p.y_ += p.vy_;
				p.angle_ = (p.angle_ + p.spin_) % 360;
				p.frame_++;
				if (p.frame_ >= LIFE_FRAMES) {
					particles_.RemoveElementAt(i);
				}
			}
		}

		public void Draw(Graphics g)
		{
			AppData apdat = AppData.GetInstance();
			Matrix m = new Matrix();
			foreach (Particle p in particles_) {
				m.SetRotate(p.angle_, 0, 0);
				g.PushMatrix(m);
				apdat.GetResourceManager(p.type_).DrawSeb(g, p.x_, p.y_, p.seb_);
				g.PopMatrix();
			}
		}
	}
}
