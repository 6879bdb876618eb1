// Namespaces the service files import that hold none of the types they use.
namespace Ralrolio.Core.Application.Dto.Collections { }
namespace Ralrolio.Core.Infraestructure.Utils.Cloning { }
namespace Ralrolio.Evolution.Application.Dto.Maestros { }
namespace Ralrolio.Evolution.Application.Dto.Security { }
namespace Ralrolio.Evolution.Laboral.Application.Dto.Empresas { }
namespace Ralrolio.Evolution.Laboral.Application.Dto.Empresas.Convenios { }
namespace Ralrolio.Evolution.Laboral.Application.Dto.NetContrata { }
namespace Ralrolio.Evolution.Laboral.Application.Dto.Trabajadores.Variaciones.DocumentosINSS { }
namespace Ralrolio.Evolution.Laboral.Domain.Business { }
namespace Ralrolio.Evolution.Laboral.Domain.Business.Interfaces { }
namespace Ralrolio.Evolution.Laboral.Domain.Calculos { }
namespace Ralrolio.Evolution.Laboral.Presentation.WPF.Dto.Nominas { }
